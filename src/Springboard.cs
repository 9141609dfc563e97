/*
 * Launches a ragdoll upward after a delay when one is in range, limited by a cooldown and a use
 * count. OnTarget arms the springboard and schedules DoJump through Invoke. DoJump acts on
 * whatever target is current when it fires, pushes the ragdoll's chest and starts the cooldown.
 * FixedUpdate runs the cooldown and, once it is over, calls OnTarget again while a target remains,
 * so the springboard fires repeatedly. A level restart clears all of this state.
 */
using System;
using UnityEngine;

public class Springboard : Weapon
{
	private float m_cooldownElapsed = 0;
	private bool m_cooldown = false;
	private bool m_actived = false;
	private int m_currentUseCount = 0;

	protected override void Init()
	{
		base.Init();
	}

	protected override void OnTarget(Rigidbody2D rb)
	{
		base.OnTarget(rb);
		// m_actived stays true from scheduling until the cooldown ends, which keeps FixedUpdate
		// from queuing another DoJump during the delay.
		if (!Builded || m_cooldown || m_actived || m_currentUseCount >= Params.GetParameter(ParameterType.UseCount))
			return;
		m_actived = true;
		Invoke("DoJump", Params.GetParameter(ParameterType.Delay));
	}


	public void DoJump()
	{
		Rigidbody2D targetRigidbody = Range.CurrentTarget;
		// If the target left during the delay, the springboard disarms without spending a use or
		// starting a cooldown.
		if (targetRigidbody == null)
		{
			this.m_actived = false;
			return;
		}
		m_cooldown = true;
		if (Animator != null && Animator.runtimeAnimatorController != null)
		{
			Animator.SetTrigger("Up");
			Animator.SetFloat("UpForce", Params.GetParameter(ParameterType.Force));
			// Passed as a rate, so a 2-second cooldown gives 0.5.
			Animator.SetFloat("CooldownTime", 1f / Params.GetParameter(ParameterType.CooldownTime));
		}

		m_currentUseCount++;
		// The impulse goes to the chest of the parent Ragdoll, not to the detected body; its size
		// is 1000×Force, so Force 1.5 pushes up with 1500.
		var body = targetRigidbody.GetComponentInParent<Ragdoll>().Chest.GetComponent<Rigidbody2D>();
		body.AddForce(Vector2.up * 1000f * Params.GetParameter(ParameterType.Force), ForceMode2D.Impulse);
		MonoBehaviourSingleton<AudioController>.Instance.PlaySound("SpringboardShot");

		if (m_currentUseCount >= Params.GetParameter(ParameterType.UseCount))
			SetDisabledColor();
	}

	protected override void OnLostTarget(Rigidbody2D o)
	{
		base.OnLostTarget(o);
	}

	protected void FixedUpdate()
	{
		if (m_cooldown)
		{
			m_cooldownElapsed += Time.fixedDeltaTime;
			// E.g. with CooldownTime 1 and a 0.02 step, the cooldown clears after about 50 steps
			// and the springboard can re-arm.
			if (m_cooldownElapsed >= Params.GetParameter(ParameterType.CooldownTime))
			{
				m_cooldownElapsed = 0;
				m_cooldown = false;
				m_actived = false;
			}
		}
		else if (Range.CurrentTarget != null)
			this.OnTarget(Range.CurrentTarget);
	}

	protected override void OnRestartLevel()
	{
		base.OnRestartLevel();

		this.m_cooldownElapsed = 0;
		this.m_cooldown = false;
		this.m_actived = false;
		m_currentUseCount = 0;
	}
}
