// Stands in for the Anti-Cheat Toolkit (CodeStage): the detector of altered obscured values.
using System;

namespace CodeStage.AntiCheat.Detectors
{
    /// <summary>
    /// Once started, calls its callback when an obscured value read back differs from its plain
    /// copy. It then stops, so one detection run calls the callback once.
    /// </summary>
    public static class ObscuredCheatingDetector
    {
        private static Action m_callback;

        public static void StartDetection(Action callback)
        {
            m_callback = callback;
        }

        internal static void OnCheatingDetected()
        {
            Action callback = m_callback;
            m_callback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
