using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// GameAnalytic - Error Class
    /// </summary>
    public static class GA_Error
    {
        /// <summary>
        ///  Raises the event.
        /// </summary>
        /// <param name='severity'>
        /// Severity.
        /// </param>
        /// <param name='message'>
        /// Message.
        /// </param>
        public static void NewEvent(GAErrorSeverity severity, string message)
        {
            CreateNewEvent(severity, message);
        }

        /// <summary>
        /// Severity and message are forwarded as given, with no checks here.
        /// </summary>
        private static void CreateNewEvent(GAErrorSeverity severity, string message)
        {
            GA_Wrapper.AddErrorEvent(severity, message);
        }
    }
}
