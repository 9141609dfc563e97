/// <summary>
/// The tunable weapon parameters. Saves hold them as numbers, so the order must not change.
/// </summary>
public enum ParameterType
{
    Damage,
    Ranged_MaxShots,
    CooldownTime,
    Force,
    UseCount,
    ActivationRange,
    Ranged_ShotsPerSecond,
    Ranged_ShotsBeforeCooldown,
    Ranged_BulletVelocity,
    Delay
}
