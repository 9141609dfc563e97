/*
 * Shakes the main camera on x and y around the position it had at Start, then eases it back.
 * DoShake keeps the larger of the current and new amplitude and restarts a 0.2 s timer.
 * FixedUpdate picks a new random offset each step while the timer runs, then targets the original
 * position. It moves the camera part way toward NextPos each step and clears Shaking once the
 * camera arrives.
 */
using UnityEngine;

public class CamShakeSimple : MonoBehaviourSingleton<CamShakeSimple> {

    public Vector3 NextPos = Vector3.zero;
    Vector3 originalCameraPosition;

    public Camera mainCamera;

    float shakeAmt = 0;

    float timeLeft = 0;
    public bool Shaking = false;

	void Start ()
    {
        originalCameraPosition = mainCamera.transform.position;
	}
	
	public void DoShake(float amount)
    {
        if (amount > shakeAmt)
        {
            shakeAmt = amount;
        }
        timeLeft = 0.2f;
        Shaking = true;
        NextPos = mainCamera.transform.position;
    }
	
	void FixedUpdate ()
    {       
        if (Shaking)
        {

            if (timeLeft > 0)
            {
                // Random.value lies in [0,1], so the offset lies in [-amt, 2·amt]; with shakeAmt 1
                // it ranges from -1 to 2.
                float shakeYAmount = Random.value * shakeAmt * 3 - shakeAmt;
                NextPos.y = originalCameraPosition.y + shakeYAmount;

                float shakeXAmount = Random.value * shakeAmt * 3 - shakeAmt;
                NextPos.x = originalCameraPosition.x + shakeXAmount;

                timeLeft -= Time.fixedDeltaTime;
            }
            else
            {
                // Resetting shakeAmt lets the next DoShake start from its own amount.
                timeLeft = 0;
                shakeAmt = 0;
                NextPos = originalCameraPosition;
            }

            // Each step covers fixedDeltaTime·15 of the remaining distance; with a 0.02 step that
            // is 0.3 of the gap.
            mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, NextPos, Time.fixedDeltaTime * 15);

            // Unity's Vector3 equality is approximate, so the repeated lerp eventually counts as
            // arrived and ends the shake.
            if(mainCamera.transform.position == NextPos)
            {
                Shaking = false;
            } 
        }
    }
}
