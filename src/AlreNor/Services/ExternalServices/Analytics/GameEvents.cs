/*
 * Tracks game sessions and play progress and reports them through AnalyticsCenter. Each public
 * entry point calls Init first. On its first call Init creates the per-mode counters, reports
 * reachability, attaches a SessionBehaviour that survives scene loads, and reloads the saved
 * counters and session count from DataCache. StartGame records the mode, level and start time that
 * EndGame later reads, so EndGame always describes the most recent StartGame. EndGame updates the
 * attempt and retry counters and saves them.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;
using UnityEngine;
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {
    public static class GameEvents {
        /// <summary>
        /// Single DataCache key under which Save stores, and Init reloads, all counters and the
        /// session count.
        /// </summary>
        private readonly static string EVENTS_CACHEKEY = "EVENTS_CACHEKEY";
        
        #region Public methods

        #region Game start / end

        /// <summary>
        /// Set by StartGame and read by EndGame. A second StartGame before an EndGame replaces
        /// them.
        /// </summary>
        private static float timeGameStarted;
        private static int lastLevelStarted;
        private static string lastModeNameStarted;

        public static void StartGame (string modeName, int level = -1, string skinName = null) {
            Init();
            // Unscaled time keeps the game duration correct even when Time.timeScale is slowed or
            // set to zero.
            timeGameStarted = Time.unscaledTime;
            lastLevelStarted = level;
            lastModeNameStarted = modeName;
            if (skinName != null) {
                // The skin is reported as its own event, with value 1, before the game-start
                // event.
                AnalyticsCenter.SendEvent(PLAY_SKIN, 1f, new Dictionary<string, object> {
                    { "name", skinName }
                });
            }
            var value = new Dictionary<string, object> {
                { "mode", modeName }, { "level", level }
            };
            AnalyticsCenter.SendEvent(GAME_STARTED, value);
        }

        static string PLAY_SKIN = "play skin";
        static string GAME_STARTED = "game started";
        static string GAME_ENDED = "game ended";
        static string GAME_ATTEMPT = "game attempt";
        static string GAME_REACHED = "game reached";
        static string GAME_RETRY = "game retry";
        static string GAME_SCORE = "game score";
        static string GAME_TIME = "game time";
        static string GAME_TIME_NOADS = "game time no ads";

        /// <summary>
        /// The menu currently open and the time it opened. OpenMenu reports its close before
        /// opening the next one.
        /// </summary>
        static string lastOpenedMenuName;
        static float lastOpenedMenuTime;

        /// <summary>
        /// Per mode name, the highest level completed through EndGame. A mode is set to -1 the
        /// first time it ends without any level being cleared.
        /// </summary>
        static Dictionary<string, int> lastStageCleared;
        /// <summary>
        /// Per mode name, the number of ends at a level above the last cleared one since the last
        /// completion.
        /// </summary>
        static Dictionary<string, int> numberOfAttempt;
        /// <summary>
        /// Keyed by the mode name joined to the level, e.g. "arcade" and 3 give "arcade3". Counts
        /// ends at levels already cleared.
        /// </summary>
        static Dictionary<string, int> numberOfRetry;

        public static void EndGame (COMPLETION_STATUS status, float score, string deathItem, int completion = 1) {
            Init();
            // If StartGame was never called, timeGameStarted is 0, so this is the time since
            // startup.
            float totalTime = Time.unscaledTime - timeGameStarted;
            if (deathItem != null) {
                // Trim strips '(' only from both ends of the name, e.g. "(spike" becomes "spike".
                deathItem = deathItem.Trim(new char[] { '(' });
            }

            var values = new Dictionary<string, object> {
                { "mode", lastModeNameStarted }, { "score", score }, { "status", status.ToString() }, { "level", lastLevelStarted }, { "deathItem", deathItem }, { "completion", completion }
            };
            AnalyticsCenter.SendEvent(GAME_ENDED, values);

            values = new Dictionary<string, object> {
                { "mode", lastModeNameStarted }, { "level", lastLevelStarted }, { "score", score }
            };
            var modeAndLevel = new Dictionary<string, object> {
                { "mode", lastModeNameStarted }, { "level", lastLevelStarted }
            };

            AnalyticsCenter.SendEvent(GAME_SCORE, values);
            // A mode seen for the first time gets -1, so any level from 0 up counts as new
            // progress.
            if (!lastStageCleared.ContainsKey(lastModeNameStarted)) {
                lastStageCleared[lastModeNameStarted] = -1;
            }
            // Trace: with 2 cleared, level 3 ends FAILED twice and then COMPLETED, so attempts go
            // 1, 2, 3. On the third end, reached is sent, cleared becomes 3 and attempts reset to
            // 0. Later ends at level 3 or lower take the retry branch, as does the default level
            // -1 when nothing is cleared.
            if (lastStageCleared[lastModeNameStarted] < lastLevelStarted) {
                if (!numberOfAttempt.ContainsKey(lastModeNameStarted)) {
                    numberOfAttempt.Add(lastModeNameStarted, 0);
                }
                numberOfAttempt[lastModeNameStarted]++;
                // The running attempt count for the mode is sent as the event value.
                AnalyticsCenter.SendEvent(GAME_ATTEMPT, numberOfAttempt[lastModeNameStarted], modeAndLevel);
                if (status == COMPLETION_STATUS.COMPLETED) {
                    AnalyticsCenter.SendEvent(GAME_REACHED, modeAndLevel);
                    lastStageCleared[lastModeNameStarted] = lastLevelStarted;
                    numberOfAttempt[lastModeNameStarted] = 0;
                }
            }
            else {
                if (!numberOfRetry.ContainsKey(lastModeNameStarted + lastLevelStarted)) {
                    numberOfRetry.Add(lastModeNameStarted + lastLevelStarted, 1);
                }
                else {
                    numberOfRetry[lastModeNameStarted + lastLevelStarted]++;
                }
                AnalyticsCenter.SendEvent(GAME_RETRY, modeAndLevel);
            }

            // Counters are saved after every end, not only after completions.
            Save();

            //time of game
            AnalyticsCenter.SendEvent(GAME_TIME, totalTime, modeAndLevel);
        }

        #endregion
        #region Stars

        /// <summary>
        /// The stage event carries that stage's count as its value, together with the level (-1
        /// when none is given).
        /// </summary>
        public static void StarsCollected (int totalCount, int stageCount, int level = -1) {
            Init();
            AnalyticsCenter.SendEvent("stars", totalCount);
            AnalyticsCenter.SendEvent("stage stars", stageCount, new Dictionary<string, object> {
                { "level", level }
            });
        }

        #endregion
        #region achievements

        public static void AchievementUnlocked (string achievement, int value) {
            Init();
            var values = new Dictionary<string, object> {
                { "name", achievement }, { "value", value }
            };
            AnalyticsCenter.SendEvent("achievement unlocked", values);
        }

        #endregion
        #region menu
        public static void OpenMenu (string menu) {
            Init();
            // Opening a menu first reports the close of the previous one with its open duration.
            // The first menu has nothing to close.
            if (!string.IsNullOrEmpty(lastOpenedMenuName)) {
                CloseMenu(lastOpenedMenuName);
            }
            lastOpenedMenuName = menu;
            lastOpenedMenuTime = Time.unscaledTime;
            AnalyticsCenter.SendEvent("open menu", new Dictionary<string, object> {
                { "name", menu }
            });
        }

        private static void CloseMenu (string menu) {
            Init();
            // Measured from the last OpenMenu, which is the opening of the menu being replaced.
            var totalTime = Time.unscaledTime - lastOpenedMenuTime;
            AnalyticsCenter.SendEvent("close menu", totalTime, new Dictionary<string, object> {
                { "name", menu }
            });
        }
        #endregion

        #endregion
        #region Private methods

        private static void Reachability () {
            AnalyticsCenter.SendEvent("reachability", new Dictionary<string, object> {
                { "status", Application.internetReachability.ToString() }
            });
        }

        private static void SessionCountEvent () {
            AnalyticsCenter.SendEvent("session count", sessionCount);
        }

        /// <summary>
        /// Stays 1 when nothing is cached. Otherwise Init replaces it with the saved count plus
        /// one.
        /// </summary>
        static int sessionCount = 1;
        /// <summary>
        /// Starts at 1 and is set by SessionBehaviour whenever focus returns. SessionTimeEvent
        /// measures from it.
        /// </summary>
        static internal float lastFocusTime = 1;

        internal static void SessionTimeEvent () {
            var totalTime = Time.unscaledTime - lastFocusTime;
            AnalyticsCenter.SendEvent("session time", totalTime);
        }

        private static void Init () {
            // numberOfRetry doubles as the initialized flag, so the setup below runs once per app
            // run.
            if (numberOfRetry != null) return;
            numberOfRetry = new Dictionary<string, int>();
            numberOfAttempt = new Dictionary<string, int>();
            lastStageCleared = new Dictionary<string, int>();
            Reachability();
            // DontDestroyOnLoad keeps the focus listener alive across scene changes.
            Object.DontDestroyOnLoad(new GameObject().AddComponent<SessionBehaviour>());
            var eventNode = DataCache.GetJSONObject(EVENTS_CACHEKEY);
            // With nothing cached, the counters stay empty and a session count of 1 is sent. This
            // path returns before Save.
            if (eventNode == null) {
                SessionCountEvent();
                return;
            }
            if (eventNode.Has("sessionCount")) {
                sessionCount = eventNode["sessionCount"].AsInt;
                sessionCount++;
                SessionCountEvent();
            }
            if (eventNode.Has("numberOfRetries")) {
                JSONObject obj = eventNode["numberOfRetries"].AsObject;
                foreach (var item in obj.Keys) {
                    numberOfRetry[item] = obj[item];
                }
            }
            if (eventNode.Has("lastStageCleared")) {
                JSONObject obj = eventNode["lastStageCleared"].AsObject;
                foreach (var item in obj.Keys) {
                    lastStageCleared[item] = obj[item];
                }
            }
            if (eventNode.Has("numberOfAttempt")) {
                JSONObject obj = eventNode["numberOfAttempt"].AsObject;
                foreach (var item in obj.Keys) {
                    numberOfAttempt[item] = obj[item];
                }
            }
            // Saved at once, with the loaded counters, so the incremented session count lasts even if no game ends.
            Save();
        }

        private static void Save () {
            var value = new JSONObject();
            // All three counter maps and the session count go into one JSON object, stored under
            // the same key that Init reads.
            value.Add("numberOfRetries", AlreNor.Tools.Extensions.DictionnaryExtensions.ConvertToJSON(numberOfRetry));
            value.Add("lastStageCleared", lastStageCleared.ConvertToJSON());
            value.Add("numberOfAttempt", numberOfAttempt.ConvertToJSON());
            value.Add("sessionCount", sessionCount);
            DataCache.CacheJSONObject(EVENTS_CACHEKEY, value);
        }
        #endregion
    }
    /// <summary>
    /// Sends a session-time event whenever the app loses focus, timed from the last time focus was
    /// regained, or from 1 second for the first session.
    /// </summary>
    class SessionBehaviour : MonoBehaviour {
        void OnApplicationFocus (bool hasFocus) {
            if (hasFocus) {
                GameEvents.lastFocusTime = Time.unscaledTime;
            }
            else {
                GameEvents.SessionTimeEvent();
            }
        }
    }

}
