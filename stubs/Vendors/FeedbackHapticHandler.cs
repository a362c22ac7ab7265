// Stand-in for the device's haptic feedback plugin: Trigger prints the pattern it would play.
using UnityEngine;

namespace AlreNor.Services.GameTools.FeedbackHaptic
{
    public enum FeedbackHapticType
    {
        Selection,
        Success,
        Failure,
        ImpactLight
    }

    public static class FeedbackHapticHandler
    {
        /// <summary>Plays the device's haptic pattern of the given type.</summary>
        public static void Trigger(FeedbackHapticType type)
        {
            Debug.Log("Haptic feedback: " + type);
        }
    }
}
