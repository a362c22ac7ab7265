// Stand-in for the Unity engine's Resources and ScriptableObject: Load/LoadAll read the asset
// registry the host fills (Host.RegisterAsset).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly List<(string path, Object asset)> registry = new List<(string, Object)>();

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>The first asset at that path of type T; a component type finds it on a registered prefab.</summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (var (p, a) in registry)
                if (p == path && As<T>(a) is { } t) return t;
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll<Object>(path);

        /// <summary>Every asset of type T registered at that path or in that folder, in registration order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = path.TrimEnd('/') + "/";
            var list = new List<T>();
            foreach (var (p, a) in registry)
                if ((p == path || p.StartsWith(folder) || path == "") && As<T>(a) is { } t) list.Add(t);
            return list.ToArray();
        }

        static T As<T>(Object a) where T : Object
        {
            if (a is T t) return t;
            var go = a as GameObject ?? (a as Component)?.gameObject;
            if (go is null) return null;
            if (typeof(T) == typeof(GameObject)) return go as T;
            return go.GetComponent(typeof(T)) as T;
        }

        /// <summary>Every live object of type T: scene objects, active or not, and assets.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Runtime.objects)
                if (o is T t && !o.destroyed) list.Add(t);
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Runtime.Send(so, "Awake");
            Runtime.Send(so, "OnEnable");
            return so;
        }
    }
}
