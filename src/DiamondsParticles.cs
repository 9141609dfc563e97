/*
 * Plays a diamond burst at the mouse position, converted through the UI camera, for each positive
 * diamond income. The first burst repeats once per diamond, up to 300. Unlike the coin version, it
 * plays no sound.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystem))]
public class DiamondsParticles : MonoBehaviour
{
    ParticleSystem m_particleSystem;
    ParticleSystem.Burst[] m_bursts;

    public void Awake()
    {
        // The handler stays subscribed until this component is destroyed.
        GameController.OnDiamondsIncome += OnDiamondsCountChange;
        m_particleSystem = GetComponent<ParticleSystem>();
        m_bursts = new ParticleSystem.Burst[m_particleSystem.emission.burstCount];
    }

    void OnDestroy()
    {
        GameController.OnDiamondsIncome -= OnDiamondsCountChange;
    }

    void OnDiamondsCountChange(int i)
    {
        if (i > 0)
        {
            Vector3 pos = MenuController.UICamera.ScreenToWorldPoint(Input.mousePosition);
            m_particleSystem.transform.position = new Vector3(pos.x, pos.y, -200);
            m_particleSystem.emission.GetBursts(m_bursts);
            // One burst cycle per diamond: 40 diamonds gives 40 cycles, and 500 is capped at 300.
            int cc = i;
            if (cc > 300) cc = 300;
            m_bursts[0].cycleCount = cc;
            m_particleSystem.emission.SetBursts(m_bursts);
            m_particleSystem.Play();
        }
    }
}
