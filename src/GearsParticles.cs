/*
 * Plays a gear burst at the mouse position, converted through the UI camera, whenever the gear
 * count changes and the total is positive. The first burst repeats once per gear in the total.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class GearsParticles : MonoBehaviour
{
    ParticleSystem m_particleSystem;
    ParticleSystem.Burst[] m_bursts;

    public void Awake()
    {
        GameController.OnGearsCountChange += OnGearsCountChange;
        m_particleSystem = GetComponent<ParticleSystem>();
        m_bursts = new ParticleSystem.Burst[m_particleSystem.emission.burstCount];
    }

    void OnDestroy()
    {
        GameController.OnGearsCountChange -= OnGearsCountChange;
    }

    void OnGearsCountChange(int used, int total)
    {
        if (total > 0)
        {
            Vector3 pos = MenuController.UICamera.ScreenToWorldPoint(Input.mousePosition);
            m_particleSystem.transform.position = new Vector3(pos.x, pos.y, -200);
            m_particleSystem.emission.GetBursts(m_bursts);
            // The cycle count is the total with no cap; the used count is ignored.
            m_bursts[0].cycleCount = total;
            m_particleSystem.emission.SetBursts(m_bursts);
            m_particleSystem.Play();
        }
    }
}
