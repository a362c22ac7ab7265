using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener
{
    /// <summary>
    /// Named events carrying a value. A subscription is tied to a GameObject and ends when that
    /// object is destroyed.
    /// </summary>
    public class EventListenerCenter
    {
        public static EventListenerCenter Default { get; } = new EventListenerCenter();

        private class Subscription
        {
            public string Name;
            public GameObject Owner;
            public Delegate Handler;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// handler gets each value triggered under name whose type fits T, while owner lives;
        /// with a filter, only the values it accepts.
        /// </summary>
        public void SubscribeUntilDestroy<T>(string name, GameObject owner, Action<T> handler, Func<T, bool> filter = null)
        {
            Action<T> call = filter == null ? handler : value => { if (filter(value)) handler(value); };
            _subscriptions.Add(new Subscription { Name = name, Owner = owner, Handler = call });
        }

        public void Trigger<T>(string name, T value)
        {
            // Destroyed owners compare equal to null; their subscriptions are dropped here.
            _subscriptions.RemoveAll(s => s.Owner == null);
            foreach (Subscription subscription in _subscriptions.ToArray())
            {
                if (subscription.Name == name && subscription.Owner != null && subscription.Handler is Action<T> handler)
                    handler(value);
            }
        }
    }
}
