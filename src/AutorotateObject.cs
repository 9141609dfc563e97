/*
 * While Rotate is true, spins the object every frame, in edit mode as well, by Velocity degrees
 * per second about each axis.
 */
using UnityEngine;

[ExecuteInEditMode]
[DisallowMultipleComponent]
public class AutorotateObject : MonoBehaviour
{
	public bool Rotate = true;
	public Vector3 Velocity = Vector3.zero;
	
	void Update ()
	{
		if (Rotate)
		{
			transform.Rotate(Velocity * Time.deltaTime);
		}
	}
}
