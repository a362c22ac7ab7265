using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
    /// <summary>
    /// A runner of its own GameObject that survives scene loads: it starts coroutines for code that has no
    /// MonoBehaviour of its own, and runs on the main thread the actions handed to it from others.
    /// </summary>
    public class MainThreadExecutor : MonoBehaviour
    {
        private static MainThreadExecutor _instance;
        private static Thread _mainThread;
        private static readonly Queue<Action> Queued = new Queue<Action>();

        private static MainThreadExecutor Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject holder = new GameObject("MainThreadExecutor");
                    DontDestroyOnLoad(holder);
                    _instance = holder.AddComponent<MainThreadExecutor>();
                    _mainThread = Thread.CurrentThread;
                }
                return _instance;
            }
        }

        public static Coroutine ExecuteCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        /// <summary>Runs the action at once on the main thread; from another thread, at the next frame.</summary>
        public static void Execute(Action action)
        {
            if (_instance == null || _mainThread == Thread.CurrentThread)
            {
                action();
                return;
            }
            lock (Queued)
                Queued.Enqueue(action);
        }

        private void Update()
        {
            while (true)
            {
                Action next;
                lock (Queued)
                {
                    if (Queued.Count == 0)
                        return;
                    next = Queued.Dequeue();
                }
                next();
            }
        }
    }
}
