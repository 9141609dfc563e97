using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// GameAnalytic - Resource class
    /// </summary>
    public static class GA_Resource
    {
        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='flowType'>
        /// Add or Subtract.
        /// </param>
        /// <param name='currency'>
        /// Is the currency type. E.g. "Gold".
        /// </param>
        /// <param name='amount'>
        /// Amount.
        /// </param>
        /// <param name='itemType'>
        /// Is a category for the sink. E.g. "Power-up".
        /// </param>
        /// <param name='itemId'>
        /// Specific item purchased. E.g. "SpeedBoost".
        /// </param>
        public static void NewEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            // Direction comes from flowType. The amount is forwarded unchanged, with no sign
            // handling here.
            GA_Wrapper.AddResourceEvent(flowType, currency, amount, itemType, itemId);
        }
    }
}
