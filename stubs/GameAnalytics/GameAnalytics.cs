// Stands in for the GameAnalytics SDK: the facade, its enums and a wrapper that prints each event.
using System.Globalization;
using System.Linq;
using GameAnalyticsSDK.Events;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            GA_Design.NewEvent(eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            GA_Design.NewEvent(eventName, eventValue);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            GA_Business.NewEvent(currency, amount, itemType, itemId, cartType);
        }
    }

    public enum GAErrorSeverity
    {
        Undefined = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Critical = 5
    }

    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }

    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2
    }
}

namespace GameAnalyticsSDK.Wrapper
{
    /// <summary>
    /// Prints each event as one line starting with "GameAnalytics ".
    /// </summary>
    public static class GA_Wrapper
    {
        /// <summary>
        /// The receipt and signature are only printed, not checked, while the real service
        /// validates them.
        /// </summary>
        public static void AddBusinessEventWithReceipt(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string store, string signature)
        {
            Print("business: " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType
                + " store " + store + " receipt " + receipt + " signature " + signature);
        }

        public static void AddBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Print("business: " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }

        public static void AddDesignEvent(string eventId, float value)
        {
            Print("design: " + eventId + " " + Number(value));
        }

        public static void AddDesignEvent(string eventId)
        {
            Print("design: " + eventId);
        }

        public static void AddErrorEvent(GAErrorSeverity severity, string message)
        {
            Print("error: " + severity + " " + message);
        }

        public static void AddProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03)
        {
            Print("progression: " + status + " " + Levels(progression01, progression02, progression03));
        }

        public static void AddProgressionEventWithScore(GAProgressionStatus status, string progression01, string progression02, string progression03, int score)
        {
            Print("progression: " + status + " " + Levels(progression01, progression02, progression03) + " score " + score);
        }

        public static void AddResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Print("resource: " + flowType + " " + currency + " " + Number(amount) + " " + itemType + " " + itemId);
        }

        private static string Levels(string progression01, string progression02, string progression03)
        {
            return string.Join(":", new[] { progression01, progression02, progression03 }.Where(x => x != null));
        }

        private static string Number(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Events only go to Debug.Log as text and nothing is sent, unlike the real SDK, which
        /// hands them to its native library for upload.
        /// </summary>
        private static void Print(string text)
        {
            UnityEngine.Debug.Log("GameAnalytics " + text);
        }
    }
}
