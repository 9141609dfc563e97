/*
 * Represents a character made of BodyParts that share one health pool. Damage from any part drains
 * the pool; reaching zero counts a kill, zeroes every part so each detaches and destroys itself,
 * and raises OnRagdollDie. Awake collects the child parts, and the static OnBodypartDestroy
 * removes each part from the list as it is destroyed. The ragdoll's own object is destroyed once
 * the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Ragdoll : MonoBehaviour
{
    public static System.Action<Ragdoll,float> OnRagdollDamage;
    public static System.Action<Ragdoll> OnRagdollDie;
    public static System.Action<Ragdoll> OnRagdollSpawn;
    public static System.Action<BodyPart> OnBodypartDestroy;

    public BodyPart Chest;

    [SerializeField]
    private Collider2D m_chestCollider2D;

    public List<BodyPart> BodyParts = new List<BodyPart>();

    private ObscuredFloat m_health;

    private ObscuredFloat m_maxHealth;

    #region Properties
    public float Health
    {
        get
        {
            return m_health;
        }
    }

    //Chest health
    public float MaxHealth
    {
        get
        {
            return m_maxHealth;
        }
    }
    #endregion

    #region Mono
    public void Awake()
    {
        GetComponentsInChildren<BodyPart>(BodyParts);
        // The event is static, so every ragdoll receives every part's destruction, and the
        // Contains check keeps each list to its own parts.
        OnBodypartDestroy += BodyPartDestroy;
    }

    private void OnDestroy()
    {
        OnBodypartDestroy -= BodyPartDestroy;
    }

    private void BodyPartDestroy(BodyPart part)
    {
        if (BodyParts.Contains(part))
        {
            BodyParts.Remove(part);
            if (BodyParts.Count == 0)
            {
                Destroy(gameObject);
            }
        }
    }

    public void Start()
    {
        if (OnRagdollSpawn != null)
        {
            OnRagdollSpawn(this);
        }
    }
    #endregion

    #region Logic
    //Sets chest health
    public void SetHealth(float health)
    {
        // This is the only place the maximum is set; the chest then splits the same value across
        // the joint tree.
        m_health = m_maxHealth = health;
        Chest.SetHealth(health);
    }

    /// <summary>
    /// Sums the parts' current health, which is kept apart from the pool in m_health.
    /// </summary>
    public float CalculateHealth()
    {
        float hp = 0;
        foreach( BodyPart bodyPart in BodyParts)
        {
            hp += bodyPart.CurrentHealth;
        }
        return hp;
    }

    public void ApplyDamage(float dmg)
    {

        m_health -= dmg;
        // A pool below 1 snaps to 0, so 0.6 remaining counts as dead.
        if( m_health < 1)
        {
            m_health = 0;
        }

        if(OnRagdollDamage != null)
        {
            OnRagdollDamage(this, dmg);
        }

        // The kill is counted and the parts are zeroed before OnRagdollDie. Later hits are then
        // refused by BodyPart.ApplyDamage, so a death counts once.
        if ( m_health <= 0 )
        {
            MonoBehaviourSingleton<GameController>.Instance.RagdollKills++;

            Die();

            if (OnRagdollDie != null)
            {
                OnRagdollDie(this);
            }
        }
    }

    public void Die()
    {
        foreach (BodyPart bodyPart in BodyParts)
        {
            bodyPart.CurrentHealth = 0;
        }
    }

    public Collider2D GetChestCollider()
    {
        return m_chestCollider2D;
    }
    #endregion
}
