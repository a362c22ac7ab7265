using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// One analytics service as AnalyticsCenter drives it. Each provider gets its own copy of the
    /// parameters, so it may change them.
    /// </summary>
    public interface IAnalyticsProvider
    {
        bool IsReady { get; }
        void Init();
        void SendEvent(string key, Dictionary<string, object> parameters);
    }

    /// <summary>
    /// The event keys some providers treat apart; they are the keys GameEvents and ShopEvents send.
    /// </summary>
    public static class CommonEventName
    {
        public const string StartGame = "game started";
        public const string EndGame = "game ended";
        public const string InAppTransactionSucceeded = "in app transaction succeeded";
        public const string EarnedResources = "resources earned";
        public const string SpentResources = "resources spent";
    }

    /// <summary>
    /// How a game ended; GameEvents sends the name as the "status" parameter.
    /// </summary>
    public enum COMPLETION_STATUS
    {
        COMPLETED,
        FAILED,
    }
}
