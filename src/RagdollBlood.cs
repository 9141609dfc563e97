/*
 * Emits blood particles at the chest of any ragdoll when it is damaged or dies.
 */
using UnityEngine;

public class RagdollBlood : MonoBehaviour
{
    private ParticleSystem m_bloodPS;

    // Use this for initialization
    void Start()
    {
        m_bloodPS = GetComponent<ParticleSystem>();
        // Subscribes in Start and unsubscribes in OnDestroy, so the static events stop calling
        // this object once it is gone.
        Ragdoll.OnRagdollDamage += OnRagdollDamage;

        Ragdoll.OnRagdollDie += OnRagdollDie;
    }

    void OnDestroy()
    {
        Ragdoll.OnRagdollDamage -= OnRagdollDamage;
        Ragdoll.OnRagdollDie -= OnRagdollDie;
    }

    private void OnRagdollDie(Ragdoll ragdoll)
    {
        m_bloodPS.transform.position = ragdoll.Chest.transform.position;
        m_bloodPS.Emit(10);
    }

    void OnRagdollDamage(Ragdoll rd, float f)
    {
        m_bloodPS.transform.position = rd.Chest.transform.position;
        // Emits one particle plus one per full 100 damage, capped at 30; for example, 250 damage
        // gives 3 and 5000 gives 30.
        int partCount = 1 + (int)(f / 100);
        int parts = Mathf.Min(partCount, 30);
        m_bloodPS.Emit(parts);
    }
}
