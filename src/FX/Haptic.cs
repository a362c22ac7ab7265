/*
 * Keeps a haptics on/off preference under the "haptic" key, defaulting to on, and fires a feedback
 * pulse only while it is on.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.GameTools.FeedbackHaptic;

namespace FX
{
    public static class Haptic
    {
        public static bool IsActive
        {
            get { return DataSave.Get("haptic", true); }
            set { DataSave.Set("haptic", value); }
        }

        public static void Heavy()
        {
            if (IsActive)
            {
                FeedbackHapticHandler.Trigger(FeedbackHapticType.ImpactLight);
            }
        }
    }
}
