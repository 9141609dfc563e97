using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// GameAnalytic - Business Class
    /// </summary>
    public static class GA_Business
    {
        /// <summary>
        /// Event for Google Play Events, see Developer guide for more information.
        /// </summary> 
        /// <param name='currency'>
        /// Indicates in which currency the sale was made
        /// </param>
        /// <param name='amount'>
        /// The unit amount times the number of units
        /// </param> 
        /// <param name='itemType'>
        /// The type of content purchased
        /// </param> 
        /// <param name='itemId'>
        /// Unique itemId
        /// </param> 
        /// <param name='cartType'>
        /// Indciates how the player navigated to the IAP menu
        /// </param>        
        /// <param name="receipt">
        /// Combination of receipt and signature is required for Google Play Business Events
        /// </param>
        /// <param name="signature">
        /// Combination of receipt and signature is required for Google Play Business Events
        /// </param>
        public static void NewEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // The store is always sent as "google_play", together with the receipt and signature.
            // No argument is checked before forwarding.
            GA_Wrapper.AddBusinessEventWithReceipt(currency, amount, itemType, itemId, cartType, receipt, "google_play", signature);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name='currency'>
        /// Indicates in which currency the sale was made
        /// </param>
        /// <param name='amount'>
        /// The unit amount times the number of units
        /// </param>
        /// <param name='itemType'>
        /// The type of content purchased
        /// </param>
        /// <param name='itemId'>
        /// Unique itemId
        /// </param> 
        /// <param name='cartType'>
        /// Indciates how the player navigated to the IAP menu
        /// </param>  
        public static void NewEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            // The same business event without a receipt, store or signature. The amount is an int,
            // passed on as given.
            GA_Wrapper.AddBusinessEvent(currency, amount, itemType, itemId, cartType);
        }
    }
}
