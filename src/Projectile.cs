/*
 * Moves as a 2D physics body, turns to face its velocity and deactivates itself on contact,
 * handling its first ragdoll hit apart from all other contacts. OnEnable clears per-flight state
 * through DoReset and subscribes to GameController's restart and pause events, and OnDisable
 * unsubscribes, so an inactive projectile ignores both events. Subclasses change hit behaviour by
 * overriding DoReset, OnRagdollCollision and OnCollision.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class Projectile : MonoBehaviour
{
	[SerializeField]
	protected string m_ragdollLayer = "Ragdoll";
	[SerializeField]
	protected string m_borderLayer = "Border";
	public float Damage { get; set; }

	[HideInInspector]
	public Rigidbody2D Rigidbody;
	[HideInInspector]
	public Collider2D Collider;

	public bool DeactiveWhenCollide = true;
	public bool RotateBySpeed = true;
	/// <summary>
	/// True once a ragdoll hit has been handled, so later ragdoll contacts take the generic
	/// OnCollision path; cleared in DoReset every time the object is enabled.
	/// </summary>
	private bool m_ragdollCollided;

	protected virtual void Awake()
	{
		this.Rigidbody = GetComponent<Rigidbody2D>();
		this.Collider = GetComponent<Collider2D>();
		// Forces the "Projectile" layer whatever layer the prefab was given.
		this.gameObject.layer = LayerMask.NameToLayer("Projectile");
	}

	void OnEnable()
	{
		this.DoReset();
		GameController.OnRestartLevel += this.OnRestartLevel;
		GameController.PauseStateChanged += PauseStateChanged;
	}

	void PauseStateChanged()
	{
		// Stops physics simulation for the body while paused, so it freezes in place; this runs
		// only when the pause event fires, not on enable.
		Rigidbody.simulated = !GameController.Paused;
	}

	void OnDisable()
	{
		GameController.OnRestartLevel -= this.OnRestartLevel;
		GameController.PauseStateChanged -= PauseStateChanged;
	}

	private void OnRestartLevel()
	{
		this.gameObject.SetActive(false);
	}

	protected virtual void DoReset()
	{
		m_ragdollCollided = false;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		// Only the first ragdoll contact per enable reaches OnRagdollCollision; a second ragdoll
		// contact falls through to OnCollision.
		if (collision.gameObject.layer == LayerMask.NameToLayer(m_ragdollLayer) && m_ragdollCollided == false)
		{
			OnRagdollCollision(collision.collider);
			m_ragdollCollided = true;
		}
		else
			OnCollision(collision.collider);
	}

	protected virtual void OnRagdollCollision(Collider2D collider)
	{
		if (this.DeactiveWhenCollide)
			this.gameObject.SetActive(false);
	}

	protected virtual void OnCollision(Collider2D collider)
	{
		// Unlike the ragdoll path, contacts with trigger colliders do not deactivate the
		// projectile here.
		if (this.DeactiveWhenCollide && !collider.isTrigger)
			this.gameObject.SetActive(false);
	}

	protected virtual void FixedUpdate()
	{
		if (RotateBySpeed)
		{
			// At zero velocity Atan2(0, 0) is 0, so the projectile faces along +x.
			Vector2 v = Rigidbody.velocity;
			// A velocity of (0, 1) faces 90 degrees.
			float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
			this.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}
}
