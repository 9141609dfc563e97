/*
 * Pooled explosion effect. Create reuses an inactive instance or instantiates the prefab from
 * Resources. Explode scales a particle burst, the point effector's push and a camera shake by the
 * force. While the effector is enabled, Destroyable-layer triggers take damage that falls off with
 * distance; the effector switches off after m_explosionTime. Once its particles stop, the object
 * deactivates itself back into the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
	private PointEffector2D m_effector;
	private float m_force = 1f;
	private float m_defaultForceMagnitude = 1f;

	[SerializeField]	private float m_explosionTime;
	[SerializeField]	private ParticleSystem m_explosionParticles;
	private int m_maxParticles;

	private static List < Explosion > m_pool = new List < Explosion > ();

	private void Awake()
	{
		m_effector = GetComponent < PointEffector2D > ();
		m_effector.enabled = false;
		// Captured per instance so each explosion scales from this base instead of compounding
		// earlier forces.
		m_defaultForceMagnitude = m_effector.forceMagnitude;
		m_maxParticles = m_explosionParticles.main.maxParticles;
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (m_effector.enabled && collision.gameObject.layer == LayerMask.NameToLayer("Destroyable"))
		{
			var bodyPart = collision.gameObject.GetComponent<BodyPart>();
			// Force 4 at distance 2 deals 2 damage.
			bodyPart.ApplyDamage(m_force / (transform.position - collision.transform.position).magnitude);
		}
	}

	public void Explode()
	{
		ParticleSystem.MainModule mainModule = m_explosionParticles.main;
		ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1];
		// Force 3 yields a burst of 3 to 15 particles, truncated to short.
		bursts[0].minCount = (short)(m_force);
		bursts[0].maxCount = (short)(m_force * 5);
		m_explosionParticles.emission.SetBursts(bursts);		
		mainModule.startSpeedMultiplier = 1f + m_force;
		m_explosionParticles.Play();

		m_effector.enabled = true;
		m_effector.forceMagnitude = m_defaultForceMagnitude * m_force;
		MonoBehaviourSingleton < CamShakeSimple > .Instance.DoShake(m_force * 0.1f);
		Invoke("StopExplosion", m_explosionTime);
	}

	private void StopExplosion()
	{
		m_effector.enabled = false;
	}

	private void FixedUpdate()
	{
		if (!m_explosionParticles.isPlaying)
		{ 
			gameObject.SetActive(false);
		}
	}

	public static void Create(Vector3 p, float force = 1)
	{
		var explosion = m_pool.Find(a => !a.gameObject.activeSelf);
		if (explosion == null)
		{
			// New instances are always cloned from the prefab, whose effector still holds the default
			// force; a pooled one holds the force of its last explosion.
			Explosion explosionPrefab = Resources.Load("Prefabs/ExplosionPrefab", typeof(Explosion)) as Explosion;
			explosion = Instantiate(explosionPrefab);
			m_pool.Add(explosion);
		}
		explosion.transform.localPosition = p;
		explosion.m_force = force;
		// Activated before Explode so the particles and effector start on a live object.
		explosion.gameObject.SetActive(true);
		explosion.Explode();
	}

}
