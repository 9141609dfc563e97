/*
 * Projectile that damages every ragdoll body part it hits and, when ExplosionPower is positive,
 * also spawns an explosion at its position.
 */
using UnityEngine;

public class Bullet : Projectile
{
	[SerializeField] public float ExplosionPower = 0;
    protected override void OnRagdollCollision(Collider2D collider)
    {
        base.OnRagdollCollision(collider);
        collider.GetComponent<BodyPart>().ApplyDamage(Damage);
		if (ExplosionPower > 0)
		{
			Explosion.Create(transform.position, ExplosionPower);
		}
	}
}
