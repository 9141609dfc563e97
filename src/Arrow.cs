/*
 * Projectile that pins itself where it lands. A border-layer hit, or a ragdoll hit above 5 units
 * per second, enables one of two fixed joints and clears RotateBySpeed. After staying pinned
 * longer than DestroyTime, the arrow deactivates its GameObject. DoReset disables the joints and
 * sets RotateBySpeed back to true, so a reused arrow flies freely again.
 */
using UnityEngine;

public class Arrow : Projectile
{
	private FixedJoint2D m_ragdollJoint;
	private FixedJoint2D m_borderJoint;
	public float DestroyTime = 2f;
	private float m_passedTime;

	protected override void Awake()
	{
		base.Awake();
		m_ragdollJoint = gameObject.AddComponent < FixedJoint2D > ();
		m_ragdollJoint.enabled = false;
		m_borderJoint = gameObject.AddComponent < FixedJoint2D > ();
		m_borderJoint.enabled = false;
	}

	protected override void DoReset()
	{
		base.DoReset();
		if (m_ragdollJoint.enabled)
		{
			m_ragdollJoint.enabled = false;
			RotateBySpeed = true;
		}
		if (m_borderJoint.enabled)
		{
			m_borderJoint.enabled = false;
			RotateBySpeed = true;
		}
		m_passedTime = 0;

	}

	protected override void OnCollision(Collider2D collider)
	{
		base.OnCollision(collider);
		if (collider.gameObject.layer == LayerMask.NameToLayer(m_borderLayer) && !m_ragdollJoint.enabled && !m_borderJoint.enabled)
		{
			m_borderJoint.connectedBody = collider.attachedRigidbody;
			m_borderJoint.enabled = true;
			m_passedTime = 0;
			RotateBySpeed = false;
			Rigidbody.angularVelocity = 0;
			Rigidbody.velocity = new Vector2(0, 0);
		}
	}

	protected override void OnRagdollCollision(Collider2D collider)
	{
		base.OnRagdollCollision(collider);
		if (!m_ragdollJoint.enabled && !m_borderJoint.enabled)
		{
			// Below this speed a ragdoll hit neither pins nor damages. Above it, zero anchors with
			// auto-configuration off hold the arrow's origin at the body part's origin, and damage
			// is applied once.
			if (Rigidbody.velocity.magnitude > 5.0)
			{
				m_ragdollJoint.connectedBody = collider.attachedRigidbody;
				m_ragdollJoint.autoConfigureConnectedAnchor = false;
				m_ragdollJoint.anchor = Vector2.zero;
				m_ragdollJoint.connectedAnchor = Vector2.zero;
				m_ragdollJoint.enabled = true;
				RotateBySpeed = false;
				m_passedTime = 0;
				collider.GetComponent<BodyPart>().ApplyDamage(Damage);
			}
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (m_ragdollJoint.enabled || m_borderJoint.enabled)
		{
			m_passedTime += Time.fixedDeltaTime;
		}
		// The timer only grows while a joint is enabled, so with the default of 2 the arrow
		// disappears about 2 s after sticking.
		if (m_passedTime > DestroyTime)
		{
			gameObject.SetActive(false);
		}
	}
}
