using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// Steps run one after the other on the MainThreadExecutor: actions, coroutines and delays in
    /// real time (not slowed by Time.timeScale).
    /// </summary>
    public class Sequence
    {
        private readonly List<object> _steps = new List<object>();

        /// <summary>True from Run until the last step is done or StopNow is called.</summary>
        public bool IsRunning { get; private set; }

        public static Sequence Create()
        {
            return new Sequence();
        }

        public Sequence AddAction(Action action)
        {
            _steps.Add(action);
            return this;
        }

        public Sequence AddAction(IEnumerator routine)
        {
            _steps.Add(routine);
            return this;
        }

        public Sequence AddRealTimeDelay(float seconds)
        {
            _steps.Add(seconds);
            return this;
        }

        /// <summary>Starts the steps after delay seconds of real time.</summary>
        public Sequence Run(float delay = 0)
        {
            IsRunning = true;
            MainThreadExecutor.ExecuteCoroutine(Play(delay));
            return this;
        }

        /// <summary>No further step starts.</summary>
        public void StopNow()
        {
            IsRunning = false;
        }

        private IEnumerator Play(float delay)
        {
            if (delay > 0)
                yield return new WaitForSecondsRealtime(delay);
            foreach (object step in _steps)
            {
                if (!IsRunning)
                    yield break;
                if (step is Action action)
                    action();
                else if (step is IEnumerator routine)
                    yield return routine;
                else
                    yield return new WaitForSecondsRealtime((float)step);
            }
            IsRunning = false;
        }
    }
}
