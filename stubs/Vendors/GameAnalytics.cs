// Stand-in for the GameAnalytics SDK for Unity (GameAnalyticsSDK): the settings component, and the
// event calls, each printed with its values.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail,
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink,
    }

    public class GameAnalytics : MonoBehaviour
    {
        /// <summary>
        /// Only prints a line, while the real SDK initialises and then sends events to its service.
        /// None of these calls sends anything.
        /// </summary>
        public static void Initialize()
        {
            Debug.Log("[GameAnalytics] Initialize");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
        {
            Debug.Log($"[GameAnalytics] Progression {status} {progression01}:{progression02}");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score)
        {
            Debug.Log($"[GameAnalytics] Progression {status} {progression01}:{progression02}:{progression03} score={score}");
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log($"[GameAnalytics] Resource {flowType} {currency} amount={amount} itemType={itemType} itemId={itemId}");
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log($"[GameAnalytics] Design {eventName} value={eventValue}");
        }
    }
}
