// Stand-in for the Unity engine's player loop: object registry, lifecycle messages found by
// reflection, activation, destruction and the frame step; and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, fixedNow, unscaledNow, realNow;
        internal static float delta, unscaledDelta;
        internal static bool inFixed;

        /// <summary>Game time; inside FixedUpdate it is the fixed time.</summary>
        public static float time => (float)(inFixed ? fixedNow : now);
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledTime => (float)unscaledNow;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            now = fixedNow = unscaledNow = realNow = 0;
            delta = unscaledDelta = 0;
            inFixed = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    internal static class Runtime
    {
        /// <summary>Every live object, scene or asset, in creation order.</summary>
        internal static readonly List<Object> objects = new List<Object>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody body) bodies.Add(body);
        }

        /// <summary>A live scene object on an active GameObject (what FindObjectOfType sees).</summary>
        internal static bool InActiveScene(Object o)
        {
            if (o.destroyed || o.IsAsset) return false;
            if (o is GameObject g) return g.activeInHierarchy;
            if (o is Component c) return c.gameObject.activeInHierarchy;
            return true;
        }

        static bool Live(Behaviour b) => !b.destroyed && !b.go.asset && b.go.activeInHierarchy;

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethodDefinition)
                    {
                        m = candidate;
                        break;
                    }
                }
            }
            return methods[(type, name)] = m;
        }

        /// <summary>Calls the named message on the target if it has one; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(Object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            object result;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            return true;
        }

        /// <summary>SendMessage family: every Behaviour on each active object, enabled or not; a receiver is required.</summary>
        internal static void Message(IEnumerable<GameObject> targets, string name, object arg)
        {
            bool received = false;
            foreach (var g in targets)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour && !c.destroyed) received |= Send(c, name, arg);
            }
            if (!received) Debug.LogError($"SendMessage {name} has no receiver!");
        }

        /// <summary>Awake (once) then OnEnable, when the behaviour's object is active in the scene.</summary>
        internal static void Wake(Behaviour b)
        {
            if (!Live(b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledField && !b.enableCalled && Live(b))
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>Wakes the behaviours of an object that became active in hierarchy, and of its active children.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.asset || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b) Wake(b);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfField) Activate(child.gameObject);
        }

        /// <summary>OnDisable and coroutine stop for the behaviours of objects no longer active in hierarchy.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b && b.enableCalled)
                {
                    b.enableCalled = false;
                    Send(b, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                go.activeSelfField = false;
                Deactivate(go);
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                go.transform.parentT?.children.Remove(go.transform);
                foreach (var g in tree)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                return;
            }
            if (o is Transform) return;
            if (o is Behaviour beh)
            {
                if (beh is MonoBehaviour mb) mb.StopAllCoroutines();
                if (beh.enableCalled)
                {
                    beh.enableCalled = false;
                    Send(beh, "OnDisable");
                }
                if (beh.awoken) Send(beh, "OnDestroy");
            }
            if (o is Component comp) comp.go.components.Remove(comp);
            o.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, tree);
        }

        /// <summary>Start for every behaviour that is enabled on an active object and has not started.</summary>
        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.started || !b.enableCalled || !Live(b)) continue;
                b.started = true;
                Send(b, "Start");
            }
        }

        static void Broadcast(string message)
        {
            RunStarts();
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enableCalled && Live(b)) Send(b, message);
        }

        /// <summary>One frame: fixed steps with physics, Update, coroutines, LateUpdate, end of frame.</summary>
        internal static void Frame(float frameTime)
        {
            Time.frameCount++;
            Time.unscaledDelta = frameTime;
            Time.unscaledNow += frameTime;
            Time.realNow += frameTime;
            Time.delta = frameTime * Time.timeScale;
            Time.now += Time.delta;
            // Every owed fixed step is run, however long the frame, unlike Unity, which caps the
            // frame's delta at Time.maximumDeltaTime (a third of a second by default), so a long
            // frame runs fewer fixed steps there.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-9)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast("FixedUpdate");
                // The fixed step here only moves bodies and detects no contacts, unlike Unity,
                // whose physics step finds collisions and raises their trigger and collision
                // messages.
                foreach (var body in bodies.ToArray())
                    if (!body.destroyed && !body.gameObject.asset && body.gameObject.activeInHierarchy) body.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            Broadcast("Update");
            Coroutines.Resume();
            Broadcast("LateUpdate");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            while (true)
            {
                int i = destroyQueue.FindIndex(e => e.time <= Time.now);
                if (i < 0) break;
                var obj = destroyQueue[i].obj;
                destroyQueue.RemoveAt(i);
                DestroyNow(obj);
            }
            SceneManager.ProcessPending();
            Compact();
        }

        internal static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
            bodies.RemoveAll(o => o.destroyed);
        }

        /// <summary>Forgets every object without messages, for a new scenario.</summary>
        internal static void Clear()
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            destroyQueue.Clear();
            Coroutines.all.Clear();
        }
    }
}
