/*
 * Tracks rigidbodies on the ragdoll layer inside a trigger circle and reports them through enter
 * and exit delegates. A body is recorded only when an enter handler is attached. It is reported as
 * gone when it leaves the trigger or when Update finds it has moved off the ragdoll layer.
 * CurrentTarget is the oldest recorded body, while GetNearest picks the closest one by distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class RangeDetector : MonoBehaviour
{
	[SerializeField]
	public string RagdollLayer = "Ragdoll";

	public delegate void OnTriggerDeleagte(Rigidbody2D c);

	private CircleCollider2D m_circleCollider;

	public OnTriggerDeleagte OnRangeTriggerEnter;
	public OnTriggerDeleagte OnRangeTriggerExit;

	public Rigidbody2D CurrentTarget
	{
		get
		{
			if (m_targetedObjects.Count == 0)
				return null;
			else
				return m_targetedObjects[0];
		}
	}

	protected void Awake()
	{
		m_circleCollider = GetComponent<CircleCollider2D>();
		// The circle only detects overlaps and never blocks other bodies.
		m_circleCollider.isTrigger = true;
	}

	public void SetRadius(float r)
	{
		m_circleCollider.radius = r;
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.layer == LayerMask.NameToLayer(RagdollLayer))
		{
			// Without an enter handler the body is not recorded, so CurrentTarget, GetNearest and
			// the exit callbacks never see it.
			if (this.OnRangeTriggerEnter != null)
			{
				{
					// A body with several colliders is added once per entering collider, and each
					// exiting collider removes one of those entries.
					m_targetedObjects.Add(collision.attachedRigidbody);
					this.OnRangeTriggerEnter(collision.attachedRigidbody);
				}
			}
		}
		else
			return;
	}

	public void OnTriggerExit2D(Collider2D collision)
	{
		if (m_targetedObjects.Contains(collision.attachedRigidbody))
		{
			m_targetedObjects.Remove(collision.attachedRigidbody);
			if (this.OnRangeTriggerExit != null)
				this.OnRangeTriggerExit(collision.attachedRigidbody);
		}
	}

	List<Rigidbody2D> m_targetedObjects = new List<Rigidbody2D>();

	public void Update()
	{
		// Walks backwards so removing an entry does not shift the indices still to be visited.
		for (int i = m_targetedObjects.Count - 1; i >= 0; i--)
		{
			Rigidbody2D r = m_targetedObjects[i];
			// A body whose layer has changed away from the ragdoll layer counts as having left
			// range; entries that compare equal to null are left in place.
			if (r != null && r.gameObject.layer != LayerMask.NameToLayer(RagdollLayer))
			{
				m_targetedObjects.Remove(r);
				if (this.OnRangeTriggerExit != null)
					this.OnRangeTriggerExit(r);
			}
		}
	}

	/// <summary>
	/// Returns null when nothing is recorded; on equal distances the earlier entry wins because the
	/// comparison is strict, e.g. bodies at 2 and 2 keep the first.
	/// </summary>
	public Rigidbody2D GetNearest()
	{
		Rigidbody2D nearest = null;
		foreach (Rigidbody2D rb in m_targetedObjects)
		{
			if (nearest == null)
			{
				nearest = rb;
				continue;
			}
			float d1 = Vector3.Distance(nearest.transform.position, this.transform.position);
			float d2 = Vector3.Distance(rb.transform.position, this.transform.position);
			if (d2 < d1)
				nearest = rb;
		}
		return nearest;
	}
}
