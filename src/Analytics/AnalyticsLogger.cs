/*
 * Turns gameplay events into analytics and a periodic store review prompt. When a race starts, it
 * sends the current skin to every provider in AllProviders and opens a "stage" session for the
 * current level. When a race ends, it counts wins and logs the outcome. Each death cause is sent
 * as its own event name. The win count lives in DataSave, so it carries across sessions.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.MetaGame.Rating;
using UI.Shop;
using UI.InGame;

namespace Analytics
{
    public class AnalyticsLogger : UnityEngine.MonoBehaviour
    {
        private const AnalyticsCenter.PROVIDERS AllProviders =
            AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
            AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE;

        private static int WinCount
        {
            get => DataSave.Get<int>("wincount", 0);
            set => DataSave.Set("wincount", value);
        }

        private void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, OnRaceEnded);
            EventListenerCenter.Default.SubscribeUntilDestroy<string>("death_cause", gameObject, OnDeath);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, OnRaceStarted);
        }

        private static void OnRaceStarted(bool unused)
        {
            AnalyticsCenter.SendEvent($"skin played {ShopMenu.CurrentSkin}", AllProviders);
            GameEvents.StartGame("stage", LevelDesign.LevelBuilder.CurrentLevelIndex);
        }

        private static void OnRaceEnded(bool reachedFinishLine)
        {
            ProposeRating(reachedFinishLine);
            LogScore(reachedFinishLine);
        }
        
        private static void ProposeRating(bool reachedFinishLine)
        {
            if (!reachedFinishLine)
                return;

            // Only finished races are counted, and the count is incremented before the check
            // below.
            WinCount++;

            // A review is requested on every fifth win: wins 5, 10 and 15 pass, while win 7
            // returns because 7 % 5 = 2.
            if (WinCount % 5 != 0)
                return;
            
            NativeReviewRequest.RequestReview();
        }

        private static void LogScore(bool reachedFinishLine)
        {
            // A finish reports full completion; a failure reports the progress indicator's value.
            // A progress of 0.42, for example, is sent as 42 after scaling, and the int cast
            // truncates it.
            float completion = 1f;
            if (!reachedFinishLine)
                completion = RaceProgressIndicator.CurrentProgress;

            int currentLevel = LevelDesign.LevelBuilder.CurrentLevelIndex;

            // Levels up to 500 are always logged, but past that only multiples of 50 are: 550 is
            // sent, 575 is skipped.
            if (currentLevel > 500 && currentLevel % 50 != 0)
                return;
            
            GameEvents.EndGame(!reachedFinishLine ? COMPLETION_STATUS.FAILED : COMPLETION_STATUS.COMPLETED, (int) (completion * 100f),
                !reachedFinishLine ? "obstacle" : "finish_line", 1);
        }

        private void OnDeath(string deathCause)
        {
            AnalyticsCenter.SendEvent(deathCause, AllProviders);
        }
    }
}
