using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// Static entry point of analytics. On first use it registers and initialises Facebook,
    /// GameAnalytics, Tenjin and Unity Analytics; each event goes to the providers its flags name
    /// (all of them when none are given), each with its own copy of the parameters.
    /// </summary>
    public static class AnalyticsCenter
    {
        [Flags]
        public enum PROVIDERS
        {
            UNITY = 1,
            FACEBOOK = 2,
            WEB_GL = 4,
            ANSWERS = 8,
            GAME_ANALYTICS = 16,
            FIREBASE = 32,
            TENJIN = 64,
        }

        private const PROVIDERS AllProviders = (PROVIDERS)~0;

        private static List<KeyValuePair<PROVIDERS, IAnalyticsProvider>> _providers;

        /// <summary>
        /// Events wait here until their provider is ready, in the order they were sent.
        /// </summary>
        private static readonly List<(IAnalyticsProvider provider, string key, Dictionary<string, object> parameters)> _pending
            = new List<(IAnalyticsProvider, string, Dictionary<string, object>)>();

        public static void SendEvent(string key, PROVIDERS providers = AllProviders)
        {
            SendEvent(key, null, providers);
        }

        /// <summary>
        /// The value is sent as the "value" parameter, boxed as a float.
        /// </summary>
        public static void SendEvent(string key, float value, Dictionary<string, object> parameters = null)
        {
            parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            parameters["value"] = value;
            SendEvent(key, parameters, AllProviders);
        }

        public static void SendEvent(string key, Dictionary<string, object> parameters, PROVIDERS providers = AllProviders)
        {
            Init();
            foreach (var provider in _providers)
            {
                if ((provider.Key & providers) != 0)
                    _pending.Add((provider.Value, key, parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)));
            }
            Flush();
        }

        private static void Init()
        {
            if (_providers != null)
                return;

            // Tenjin is a component: its own Start sets it up, on a frame after this one.
            var tenjin = new GameObject("TenjinProvider").AddComponent<TenjinProvider>();
            UnityEngine.Object.DontDestroyOnLoad(tenjin.gameObject);
            _providers = new List<KeyValuePair<PROVIDERS, IAnalyticsProvider>>
            {
                new KeyValuePair<PROVIDERS, IAnalyticsProvider>(PROVIDERS.FACEBOOK, new FacebookAnalytics()),
                new KeyValuePair<PROVIDERS, IAnalyticsProvider>(PROVIDERS.GAME_ANALYTICS, new GameAnalyticsProvider()),
                new KeyValuePair<PROVIDERS, IAnalyticsProvider>(PROVIDERS.TENJIN, tenjin),
                new KeyValuePair<PROVIDERS, IAnalyticsProvider>(PROVIDERS.UNITY, new UnityAnalytics()),
            };
            foreach (var provider in _providers)
                provider.Value.Init();
        }

        /// <summary>
        /// Hands on every waiting event whose provider is ready; TenjinProvider is ready once its
        /// Start has set its instance.
        /// </summary>
        private static void Flush()
        {
            for (int i = 0; i < _pending.Count; i++)
            {
                var provider = _pending[i].provider;
                if (!provider.IsReady)
                    continue;
                var pending = _pending[i];
                _pending.RemoveAt(i--);
                pending.provider.SendEvent(pending.key, pending.parameters);
            }
        }
    }
}
