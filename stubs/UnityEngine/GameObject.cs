// Stand-in for the Unity engine's GameObject: components, activation, tags, layers, scenes, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal int sceneHandle;

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here and compared as is in CompareTag; Unity rejects a tag that
        /// is not defined, both when it is set and when it is compared.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool isAsset)
        {
            m_name = name;
            asset = isAsset;
            sceneHandle = isAsset ? 0 : SceneManagement.SceneManager.CreationHandle;
            transform = (Transform)AddRaw(typeof(Transform));
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (asset) return;
            if (!was && activeInHierarchy) Runtime.Activate(this);
            else if (was && !value) Runtime.Deactivate(this);
        }

        /// <summary>Creates the component without waking it.</summary>
        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Runtime.Register(c);
            return c;
        }

        /// <summary>UI objects use a RectTransform in place of their Transform.</summary>
        internal RectTransform UseRectTransform()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            var rt = new RectTransform { go = this, parentT = old.parentT };
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parentT = rt;
            if (old.parentT is not null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            components[0] = rt;
            transform = rt;
            old.destroyed = true;
            return rt;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) return UseRectTransform();
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) is null) AddComponent(t);
                }
            }
            // A second Transform would be added here; Unity refuses it, logs an error and returns
            // null.
            var c = AddRaw(componentType);
            if (c is Behaviour b) Runtime.Wake(b);
            return c;
        }

        internal void SetAsset(bool value)
        {
            asset = value;
            foreach (var child in transform.children) child.gameObject.SetAsset(value);
        }

        internal void SetScene(int handle)
        {
            sceneHandle = handle;
            foreach (var child in transform.children) child.gameObject.SetScene(handle);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        // The object searched from always counts, active or not; includeInactive is about its children.
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (var c in go.components)
                if (c is T t) list.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child.gameObject.activeInHierarchy) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t is not null; t = t.parentT)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components)
                    if (c is T found) return found;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null) =>
            Runtime.Message(new[] { this }, methodName, value);

        public void SendMessageUpwards(string methodName, object value = null)
        {
            var list = new List<GameObject>();
            for (var t = transform; t is not null; t = t.parentT) list.Add(t.gameObject);
            Runtime.Message(list, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            var list = new List<GameObject>();
            foreach (var t in GetComponentsInChildren<Transform>()) list.Add(t.gameObject);
            Runtime.Message(list, methodName, value);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            // Inactive objects are returned too, and an undefined tag gives an empty array; Unity
            // returns only active objects and throws for a tag that is not defined.
            foreach (var o in Runtime.objects)
                if (o is GameObject g && g.tag == tag && Runtime.InActiveScene(g)) list.Add(g);
            return list.ToArray();
        }
    }
}
