using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// GameAnalytic - Progression class
    /// </summary>
    public static class GA_Progression
    {
        /// <summary>
        /// Raises the event.
        /// </summary> 
        /// <param name='progressionStatus'>
        /// Progression status.
        /// </param>
        /// <param name='progression01'>
        /// Progression01.
        /// </param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            CreateEvent(progressionStatus, progression01, null, null, null);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='progressionStatus'>
        /// Progression status.
        /// </param>
        /// <param name='progression01'>
        /// Progression01.
        /// </param>
        /// <param name='progression02'>
        /// Progression02.
        /// </param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            CreateEvent(progressionStatus, progression01, progression02, null, null);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='progressionStatus'>
        /// Progression status.
        /// </param>
        /// <param name='progression01'>
        /// Progression01.
        /// </param>
        /// <param name='progression02'>
        /// Progression02.
        /// </param>
        /// <param name='progression03'>
        /// Progression03.
        /// </param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02,
            string progression03)
        {
            CreateEvent(progressionStatus, progression01, progression02, progression03, null);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='progressionStatus'>
        /// Progression status.
        /// </param>
        /// <param name='progression01'>
        /// Progression01.
        /// </param>
        /// <param name='score'>
        /// Score.
        /// </param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            // A score with only the first progression level, leaving levels two and three null.
            CreateEvent(progressionStatus, progression01, null, null, score);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='progressionStatus'>
        /// Progression status.
        /// </param>
        /// <param name='progression01'>
        /// Progression01.
        /// </param>
        /// <param name='progression02'>
        /// Progression02.
        /// </param>
        /// <param name='score'>
        /// Score.
        /// </param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02,
            int score)
        {
            CreateEvent(progressionStatus, progression01, progression02, null, score);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='progressionStatus'>
        /// Progression status.
        /// </param>
        /// <param name='progression01'>
        /// Progression01.
        /// </param>
        /// <param name='progression02'>
        /// Progression02.
        /// </param>
        /// <param name='progression03'>
        /// Progression03.
        /// </param>
        /// <param name='score'>
        /// Score.
        /// </param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03,
            int score)
        {
            CreateEvent(progressionStatus, progression01, progression02, progression03, score);
        }

        /// <summary>
        /// Every overload funnels here. Missing levels are passed as null, and progression02 cannot
        /// be skipped while progression03 is set. A score of 0 still takes the with-score path,
        /// because only a null score selects the plain event.
        /// </summary>
        private static void CreateEvent(GAProgressionStatus progressionStatus, string progression01,
            string progression02, string progression03, int? score)
        {
            if (score.HasValue)
            {
                GA_Wrapper.AddProgressionEventWithScore(progressionStatus, progression01, progression02, progression03,
                    score.Value);
            }
            else
            {
                GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, progression03);
            }
        }
    }
}
