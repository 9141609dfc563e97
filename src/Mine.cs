/*
 * Single-use trap. The first target while built triggers a press animation and a coroutine. After
 * the Delay parameter and any pause, the coroutine damages the triggering body part, spawns an
 * explosion with the Force parameter, plays the sound and hides the mine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Mine : Weapon
{
	private bool m_exploded = false;
	protected override void OnRestartLevel()
	{
		// Stopping coroutines first cancels a pending detonation so it cannot hide the mine after
		// the reset.
		StopAllCoroutines();
		gameObject.SetActive(true);
		m_exploded = false;
	}
	protected override void OnTarget(Rigidbody2D rb)
	{
		base.OnTarget(rb);
		if (Builded && !m_exploded)
		{
			m_exploded = true;
			if (Animator != null && Animator.runtimeAnimatorController != null)
			{
				Animator.SetTrigger("Press");
			}
			StartCoroutine(Explode(rb));
		}
	}
	
	private IEnumerator Explode(Rigidbody2D rb)
	{
		yield return new WaitForSeconds(Params.GetParameter(ParameterType.Delay));
		while (GameController.Paused)
		{
			yield return new WaitForSeconds(0.1f);
		}
		rb.GetComponent<BodyPart>().ApplyDamage(Params.GetParameter(ParameterType.Damage));
		Explosion.Create(transform.position, Params.GetParameter(ParameterType.Force));
		MonoBehaviourSingleton<AudioController>.Instance.PlaySound(ShotSoundName);
		gameObject.SetActive(false);
	}
}
