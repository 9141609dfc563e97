/*
 * Ranged weapon that fires pooled projectiles at the current target. Each fixed step, FixedUpdate
 * fires only if the weapon is built, has a target, is not cooling down, is under the shot cap and
 * the rate countdown has elapsed. Shot launches one projectile per source along AngleToTarget.
 * CalcAngleToTarget aims at the target or at an intercept point from PredictedPosition.
 * Projectiles are reused while inactive and destroyed when the weapon is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
public class BulletWeapon : RangedWeapon
{
	[SerializeField] private Projectile m_projectilePrefab;
	private List < Projectile > m_bulletsPool = new List < Projectile > ();
	private float m_shotCountdown = 1.0f;
	protected override void Init()
	{
		base.Init();
		m_shotCountdown = 1.0f / Params.GetParameter(ParameterType.Ranged_ShotsPerSecond);
	}
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		// Returning here also freezes the cooldown and the rate countdown while paused.
		if (GameController.Paused)
			return;
			
		if (m_cooldown)
		{
			m_cooldownElapsed += Time.fixedDeltaTime;
			if (m_cooldownElapsed >= Params.GetParameter(ParameterType.CooldownTime))
			{
				m_cooldownElapsed = 0;
				m_cooldown = false;
			}
		}
		if (Builded && Range.CurrentTarget != null && !m_cooldown && m_shots < Params.GetParameter(ParameterType.Ranged_MaxShots) && m_shotCountdown <= 0.0f)
		{
			Shot();
			// m_shots counts Shot calls, so with 3 shots before cooldown the cooldown starts after
			// the 3rd, 6th and 9th shot.
			if (m_shots % Params.GetParameter(ParameterType.Ranged_ShotsBeforeCooldown) == 0)
			{
				m_cooldown = true;
			}
			// At 4 shots per second the countdown restarts at 0.25 s and drops by one fixed step
			// per update.
			m_shotCountdown = 1.0f / Params.GetParameter(ParameterType.Ranged_ShotsPerSecond);
		}
		m_shotCountdown -= Time.fixedDeltaTime;
	}

	protected override float CalcAngleToTarget()
	{
		if (Range.CurrentTarget != null)
		{
			Vector3 p1 = RotateAroundPoint == null ? m_base.transform.position : RotateAroundPoint.transform.position;
			Vector3 p2 = Vector3.zero;
			if (PredictPosition)
			{
				p2 = PredictedPosition(Range.CurrentTarget.transform.position, ProjectileSource[0].position, Range.CurrentTarget.velocity, Params.GetParameter(ParameterType.Ranged_BulletVelocity));
			}
			else
			{
				p2 = Range.CurrentTarget.transform.position;
			}
			float angle = Mathf.Atan2(p2.y - p1.y, p2.x - p1.x) * Mathf.Rad2Deg;
			return angle;
		}
		return 0;
	}

	/// <summary>
	/// Solves the intercept triangle with the law of sines. Shooter at the origin, target at (10,0)
	/// moving (0,5), bullet speed 10: move angle 90°, shootAngle 30°, target travel 10·0.5/sin 60°
	/// ≈ 5.77. So it aims at (10, 5.77), which both reach after about 1.15 s.
	/// </summary>
	Vector3 PredictedPosition(Vector2 targetPosition, Vector2 shooterPosition, Vector2 targetVelocity, float projectileSpeed)
	{
		Vector3 displacement = targetPosition - shooterPosition;
		float targetMoveAngle = Vector2.Angle(-displacement, targetVelocity) * Mathf.Deg2Rad;
		// A stationary target returns its current position, which also keeps the later division by
		// the target's speed away from zero.
		if (targetVelocity.magnitude == 0 ||
		(targetVelocity.magnitude > projectileSpeed && Mathf.Sin(targetMoveAngle) / projectileSpeed > Mathf.Cos(targetMoveAngle) / targetVelocity.magnitude))
		{
			Debug.Log("Position prediction is not feasible.");
			return targetPosition;
		}

		float shootAngle = Mathf.Asin(Mathf.Sin(targetMoveAngle) * targetVelocity.magnitude / projectileSpeed);
		return (targetPosition + targetVelocity * displacement.magnitude / Mathf.Sin(Mathf.PI - targetMoveAngle - shootAngle) * Mathf.Sin(shootAngle) / targetVelocity.magnitude);
	}
	protected virtual void Shot()
	{
		Projectile projectile = null;
		// Counted once per call, however many sources fire.
		m_shots++;
		foreach (var f in ProjectileSource)
		{
			// Any inactive pooled projectile is reused; a new one is instantiated only when none
			// is free.
			projectile = m_bulletsPool.Find(a => !a.gameObject.activeSelf);
			if (projectile == null)
			{
				projectile = Instantiate(m_projectilePrefab);
				m_bulletsPool.Add(projectile);
			}
			else
			{
				projectile.gameObject.SetActive(true);
			}
			projectile.Damage = Params.GetParameter(ParameterType.Damage);
			if (Collider != null)
			    Physics2D.IgnoreCollision(projectile.Collider, Collider);

			projectile.transform.position = f.position;
			projectile.transform.rotation = Quaternion.Euler(0, 0, AngleToTarget);
			projectile.Rigidbody.velocity = projectile.transform.right * Params.GetParameter(ParameterType.Ranged_BulletVelocity);
		}
		if (!string.IsNullOrEmpty(ShotSoundName))
		{
			MonoBehaviourSingleton<AudioController>.Instance.PlaySound(ShotSoundName);
		}
		if (OnShotParticles != null)
		{
			OnShotParticles.Emit(OnShotParticlesCount);
		}
		if (Animator != null && Animator.runtimeAnimatorController != null)
		{
			Animator.SetTrigger("Shot");
		}
	
	}

	private void OnDisable()
	{
		foreach (var p in m_bulletsPool)
		{
			if (p != null)
			{
				Destroy(p.gameObject);
			}
		}
		m_bulletsPool.Clear();
	}
}
