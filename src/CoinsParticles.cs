/*
 * Plays a coin burst and a sound on each positive money income. The particle system is placed at
 * the mouse position, converted through the UI camera, and its first burst repeats more often for
 * larger amounts. The handler stays subscribed from Awake until the component is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CoinsParticles : MonoBehaviour
{
    ParticleSystem m_particleSystem;
    ParticleSystem.Burst[] m_bursts;

    int m_playSoundLeft;

    public void Awake()
    {
        GameController.OnMoneyIncome += OnMoneyChange;
        m_particleSystem = GetComponent<ParticleSystem>();
        // The array is sized once to the system's burst count; only burst 0 is edited, so at least
        // one burst must exist.
        m_bursts = new ParticleSystem.Burst[m_particleSystem.emission.burstCount];
    }

    void OnDestroy()
    {
        GameController.OnMoneyIncome -= OnMoneyChange;
    }

    void OnMoneyChange(int i)
    {
        if (i > 0)
        {
            Vector3 pos = MenuController.UICamera.ScreenToWorldPoint(Input.mousePosition);
            m_particleSystem.transform.position = new Vector3(pos.x, pos.y, -200);
            m_particleSystem.emission.GetBursts(m_bursts);
            // Integer division gives 2 cycles below 100 coins, 4 for 250, and the cap of 100 from
            // 9800 upward.
            int cc = 2 + i / 100;
            if (cc > 100) cc = 100;
            m_bursts[0].cycleCount = cc;
            m_particleSystem.emission.SetBursts(m_bursts);
            m_particleSystem.Play();
            MonoBehaviourSingleton<AudioController>.Instance.PlaySound("CoinIncrease");
        }
    }
}
