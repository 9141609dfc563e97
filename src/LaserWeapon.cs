/*
 * Continuous beam weapon. While built, targeting and not cooling down, it raycasts up to 10 units
 * toward the target and draws a line to the hit point. It also loops its sound, shows particles
 * and damages ragdoll hits on a timer. Each damage tick counts as a shot toward the cooldown and
 * the shot cap. When any condition fails, the line, sound and particles are switched off.
 */
using System;
using UnityEngine;

public class LaserWeapon : RangedWeapon
{
	private LineRenderer m_lineRenderer;
	private AudioSource m_laserSoundSource;
	[SerializeField] private ParticleSystem BeamHitParticles;

	private float m_damageCountdown = 0.2f;
	protected override void Init()
	{
		base.Init();
		m_lineRenderer = GetComponent < LineRenderer > ();
		m_lineRenderer.enabled = false;
		// Copies mixer group, clip, volume and pitch from the audio controller's source for the
		// shot sound. It plays them through its own looping source, so the sound can start and
		// stop with the beam.
		AudioSource sourceFromPool = MonoBehaviourSingleton<AudioController>.Instance.GetSource(ShotSoundName);
		m_laserSoundSource = gameObject.AddComponent<AudioSource>();
		m_laserSoundSource.loop = true;
		m_laserSoundSource.playOnAwake = false;
		m_laserSoundSource.outputAudioMixerGroup = sourceFromPool.outputAudioMixerGroup;
		m_laserSoundSource.clip = sourceFromPool.clip;
		m_laserSoundSource.volume = sourceFromPool.volume;
		m_laserSoundSource.pitch = sourceFromPool.pitch;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (m_cooldown)
		{
			m_cooldownElapsed += Time.fixedDeltaTime;
			if (m_cooldownElapsed >= Params.GetParameter(ParameterType.CooldownTime))
			{
				m_cooldownElapsed = 0;
				m_cooldown = false;
			}
		}
		if (Builded && Range.CurrentTarget != null && !m_cooldown && m_shots < Params.GetParameter(ParameterType.Ranged_MaxShots))
		{
			if (!m_lineRenderer.enabled)
			{
				m_lineRenderer.enabled = true;
			}
			if (m_laserSoundSource != null && !m_laserSoundSource.isPlaying)
			{
				m_laserSoundSource.Play();
			}
			if (OnShotParticles != null && !OnShotParticles.gameObject.activeSelf)
			{
				OnShotParticles.gameObject.SetActive(true);
			}
			LayerMask mask = LayerMask.GetMask("Ragdoll", "Default");
			Vector3 targetVector = Range.CurrentTarget.transform.position - ProjectileSource[0].transform.position;
			// Ragdoll and Default layers both block the ray, so anything on those layers in
			// between ends the beam short of the target.
			var hit = Physics2D.Raycast(ProjectileSource[0].transform.position, targetVector.normalized, 10, mask);
			if (hit && hit.transform != null)
			{
				m_lineRenderer.SetPosition(0, ProjectileSource[0].transform.position);
				m_lineRenderer.SetPosition(1, hit.point);
				if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Ragdoll"))
				{
					// The countdown only runs down while the beam stays on a ragdoll. The step
					// that deals damage skips the decrement, so ticks come slightly more than 0.2
					// s apart.
					if (m_damageCountdown <= 0.0f)
					{
						hit.transform.GetComponent<BodyPart>().ApplyDamage(Params.GetParameter(ParameterType.Damage));
						m_damageCountdown = 0.2f;

						if (Animator != null && Animator.runtimeAnimatorController != null)
						{
							Animator.SetTrigger("Shot");
						}
						m_shots++;
						// With 5 shots before cooldown, the beam cools down after its fifth damage
						// tick, a little over one second of contact.
						if (m_shots % Params.GetParameter(ParameterType.Ranged_ShotsBeforeCooldown) == 0)
						{
							m_cooldown = true;
						}
					}
					else
					{
						m_damageCountdown -= Time.fixedDeltaTime;
					}
				}
				if (BeamHitParticles != null)
				{
					if (!BeamHitParticles.gameObject.activeSelf)
						BeamHitParticles.gameObject.SetActive(true);

					BeamHitParticles.transform.position = hit.point;
					BeamHitParticles.transform.rotation = Quaternion.LookRotation(-targetVector.normalized);
				}
			}
		}
		else
		{
			if (m_lineRenderer.enabled)
			{
				m_lineRenderer.enabled = false;
			}
			if (m_laserSoundSource != null && m_laserSoundSource.isPlaying)
			{
				m_laserSoundSource.Stop();
			}
			if (OnShotParticles != null && OnShotParticles.gameObject.activeSelf)
			{
				OnShotParticles.gameObject.SetActive(false);
			}
			if (BeamHitParticles != null && BeamHitParticles.gameObject.activeSelf)
			{
				BeamHitParticles.gameObject.SetActive(false);
			}
		}
	}
}
