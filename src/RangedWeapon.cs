/*
 * Aims a rotating part at the range detector's current target and eases it back to its rest pose
 * when it cannot shoot. FixedUpdate drives everything. It shows a cooldown bar above the weapon
 * while cooling down with shots left, and it aims while shots remain and a target exists.
 * Otherwise it returns the part to rest, and once shots run out it switches to the disabled
 * material. The cooldown flag, elapsed time and shot count are cleared on level restart.
 */
using System.Collections.Generic;
using UnityEngine;

public class RangedWeapon : Weapon
{
	[SerializeField]
	protected GameObject RotatingPart;
	[SerializeField]
	protected List<Transform> ProjectileSource;
	[SerializeField]
	protected Transform RotateAroundPoint;
	public int OnShotParticlesCount = 1;

	public bool PredictPosition = false;
	protected bool m_cooldown = false;
	protected float m_cooldownElapsed = 0;
	protected int m_shots = 0;

	[Space(15)]
	public ParticleSystem OnShotParticles;
	/// <summary>
	/// Latest angle in degrees from the rotation centre to the target, as set by FollowTarget.
	/// </summary>
	protected float AngleToTarget = 0;
	protected CooldownBar m_cooldownBar;
	/// <summary>
	/// Shared by every ranged weapon and loaded from Resources only on the first Start.
	/// </summary>
	private static CooldownBar m_cooldownBarPrefab = null;
	private Vector3 m_startRotatingPartPosition;
	private Quaternion m_startRotatingPartRotation;

	public override void Awake()
	{
		base.Awake();
		// Rest pose is captured in local space in Awake, before any aiming, so FixedUpdate can
		// ease back to it.
		m_startRotatingPartPosition = RotatingPart.transform.localPosition;
		m_startRotatingPartRotation = RotatingPart.transform.localRotation;
	}

	public void Start()
	{
		// With no sources configured, the rotating part itself becomes the single source.
		if (ProjectileSource.Count < 1)
			ProjectileSource.Add(this.RotatingPart.transform);
		if (m_cooldownBarPrefab == null)
			m_cooldownBarPrefab = Resources.Load("Prefabs/CooldownBar", typeof(CooldownBar)) as CooldownBar;
		// Each weapon gets its own bar parented to it, hidden until a cooldown starts.
		m_cooldownBar = Instantiate(m_cooldownBarPrefab, this.transform);
		m_cooldownBar.gameObject.SetActive(false);
	}

	private void FollowTarget()
	{
		if (!Builded)
			return;

		if (Range.CurrentTarget != null && RotatingPart != null)
		{
			Vector3 centerOfRotate = RotateAroundPoint == null ? this.m_base.transform.position : RotateAroundPoint.transform.position;
			Vector3 partPosition = RotatingPart.transform.position;

			var angle = Mathf.Atan2(partPosition.y - centerOfRotate.y, partPosition.x - centerOfRotate.x) * Mathf.Rad2Deg;
			this.AngleToTarget = CalcAngleToTarget();
			// The difference between the part's current angle around the centre and the target
			// angle. Rotating by it around Vector3.back swings the part onto the target line. For
			// example, with the part at 30 and the target at 90, the offset is -60, which turns
			// the part 60 degrees counterclockwise to 90.
			var offsetAngle = angle - this.AngleToTarget;
			this.RotatingPart.transform.RotateAround(centerOfRotate, Vector3.back, offsetAngle);
		}
	}

	protected virtual float CalcAngleToTarget()
	{
		if (Range.CurrentTarget != null)
		{
			Vector3 centerOfRotate = RotateAroundPoint == null ? this.m_base.transform.position : RotateAroundPoint.transform.position;
			Vector3 towardOfTarget = Range.CurrentTarget.transform.position;
			var angle = Mathf.Atan2(towardOfTarget.y - centerOfRotate.y, towardOfTarget.x - centerOfRotate.x) * Mathf.Rad2Deg;
			return angle;
		}

		// With no target, the result is 0, which points along +x.
		return 0;
	}

	protected virtual void FixedUpdate()
	{
		// Compares the shot count with the float parameter, so MaxShots 3 allows shooting while
		// the count is 0, 1 or 2.
		bool can_shot = m_shots < this.Params.GetParameter(ParameterType.Ranged_MaxShots);
		if (m_cooldown && can_shot)
		{
			if (!this.m_cooldownBar.gameObject.activeSelf)
			{
				this.m_cooldownBar.transform.position = new Vector2(this.transform.position.x, this.transform.position.y + .5f);
				this.m_cooldownBar.transform.rotation = Quaternion.identity;
				this.m_cooldownBar.gameObject.SetActive(true);
			}

			// Progress is elapsed over cooldown time, e.g. 0.5 over 2 gives 0.25; the bar is
			// placed 0.5 units above and unrotated only when it is first shown.
			if (m_cooldownElapsed > 0)
				this.m_cooldownBar.SetProgress(m_cooldownElapsed / Params.GetParameter(ParameterType.CooldownTime));
		}
		else if (this.m_cooldownBar.gameObject.activeSelf)
			this.m_cooldownBar.gameObject.SetActive(false);


		if (can_shot && Range.CurrentTarget != null)
			FollowTarget();
		else
		{
			if (RotatingPart.transform.localPosition != m_startRotatingPartPosition)
				RotatingPart.transform.localPosition = Vector3.Lerp(RotatingPart.transform.localPosition, m_startRotatingPartPosition, Time.fixedDeltaTime * 8f);
			if (RotatingPart.transform.localRotation != m_startRotatingPartRotation)
				RotatingPart.transform.localRotation = Quaternion.Lerp(RotatingPart.transform.localRotation, m_startRotatingPartRotation, Time.fixedDeltaTime * 8f);

			// Reapplied every physics step while out of shots; the base restart restores the
			// default materials.
			if (!can_shot)
				SetDisabledColor();
		}
	}

	protected override void OnRestartLevel()
	{
		base.OnRestartLevel();

		this.m_cooldownElapsed = 0;
		this.m_cooldown = false;
		m_shots = 0;
	}
}
