// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): a reachable analytics service; each event it is
// sent is printed. GameAnalyticsSDK.Setup is imported but unused (one empty type, so the using compiles).
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Complete = 2 }

    public enum GAResourceFlowType { Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Send("business", currency, amount, itemType, itemId, cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Send("business (Google Play)", currency, amount, itemType, itemId, cartType, receipt, signature);
        }

        public static void NewDesignEvent(string eventName) { Send("design", eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Send("design", eventName, eventValue); }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send("progression", progressionStatus, progression01, score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Send("progression", progressionStatus, progression01, progression02);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Send("resource", flowType, currency, amount, itemType, itemId);
        }

        static void Send(string kind, params object[] fields)
        {
            Debug.Log("[GameAnalytics] " + kind + ": " + string.Join(" | ", fields));
        }
    }
}

namespace GameAnalyticsSDK.Setup { internal static class Namespace { } }
