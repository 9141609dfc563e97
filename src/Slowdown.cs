/*
 * Follows the current ragdoll's chest with a trigger circle and keeps a running total of the
 * damage carried by projectiles inside it. Each physics step, while that total exceeds the
 * ragdoll's health, time slows to 0.1 with a shorter fixed step. Otherwise both values return to
 * those captured in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class Slowdown : MonoBehaviour
{
    private CircleCollider2D m_collider;
    private Ragdoll m_ragdoll;
    private float m_timeScale;
    private float m_fixedDeltaTime;
    public bool m_isSlowdown;
    public float m_damage;

    void Awake()
    {
        m_collider = GetComponent<CircleCollider2D>();
        // Time scale and fixed step are captured once, as the values restored when no lethal hit
        // is pending.
        m_timeScale = Time.timeScale;
        m_fixedDeltaTime = Time.fixedDeltaTime;
    }

    void FixedUpdate()
    {
        m_ragdoll = MonoBehaviourSingleton<GameController>.Instance.CurrentRagdoll;
        if (m_ragdoll != null)
        {
            transform.position = m_ragdoll.Chest.transform.position;
            if (m_damage > m_ragdoll.Health)
            {
                // At 0.1 time scale, a 0.02 step would run physics only every 0.2 real seconds;
                // 0.0025 gives a step every 0.025 real seconds.
                Time.timeScale = 0.1f;
                Time.fixedDeltaTime = 0.0025f;
            }
            else
            {
                Time.timeScale = m_timeScale;
                Time.fixedDeltaTime = m_fixedDeltaTime;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Projectile"))
        {
            var proj = collision.gameObject.GetComponent<Projectile>();
            // Exit subtracts the same damage, so the total covers only projectiles currently
            // inside the circle.
            m_damage += proj.Damage;
            Debug.Log(m_damage);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Projectile"))
        {
            var proj = collision.gameObject.GetComponent<Projectile>();
            m_damage -= proj.Damage;
        }
    }
}
