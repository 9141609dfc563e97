using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// Game analytic - Design Class
    /// </summary>
    public static class GA_Design
    {
        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='eventName'>
        /// Is a hierarchical definition of the event.
        /// E.g. [actionType]:[itemType]:[itemId]:[amount]:[location]
        /// The GameAnalytics backend can get confused by empty values between two colons,
        /// e.g. "a::b:c::e". In such cases input a dot ("a:.:b:c:.:e") for empty values. 
        /// </param>
        /// <param name='eventValue'>
        /// The event value.
        /// </param>
        public static void NewEvent(string eventName, float eventValue)
        {
            CreateNewEvent(eventName, eventValue);
        }
        
        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='eventName'>
        /// Is a hierarchical definition of the event.
        /// E.g. [actionType]:[itemType]:[itemId]:[amount]:[location]
        /// The GameAnalytics backend can get confused by empty values between two colons,
        /// e.g. "a::b:c::e". In such cases input a dot ("a:.:b:c:.:e") for empty values. 
        /// </param>
        public static void NewEvent(string eventName)
        {
            // Routed to the valueless design event.
            CreateNewEvent(eventName, null);
        }

        /// <summary>
        /// The nullable value separates "no value" from zero. NewEvent(name, 0f) sends a valued
        /// event with 0, not the valueless one.
        /// </summary>
        private static void CreateNewEvent(string eventName, float? eventValue)
        {
            if (eventValue.HasValue)
            {
                GA_Wrapper.AddDesignEvent(eventName, eventValue.Value);
            }
            else
            {
                GA_Wrapper.AddDesignEvent(eventName);
            }
        }
    }
}
