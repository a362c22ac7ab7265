// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        internal override bool IsAsset => go.asset;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public bool CompareTag(string tag) => go.CompareTag(tag);

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        public void SendMessageUpwards(string methodName, object value = null) => go.SendMessageUpwards(methodName, value);
    }

    /// <summary>A component that can be enabled; only enabled ones on active objects get OnEnable, Start and updates.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken, started, enableCalled;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (value) Runtime.Wake(this);
                else if (enableCalled)
                {
                    enableCalled = false;
                    Runtime.Send(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enableCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; it stops when this object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            // A null routine is not rejected here: its MoveNext throws inside Run, which logs it
            // and returns a finished Coroutine. Unity throws a NullReferenceException from
            // StartCoroutine instead.
            var c = new Coroutine(this, routine);
            Coroutines.all.Add(c);
            Coroutines.Run(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutines.all)
                if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }
}
