// Stand-in for the Unity engine's UnityEngine.Object: names, ids, destroyed-equals-null,
// Destroy, DontDestroyOnLoad, FindObjectOfType(s) and Instantiate's deep copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal string m_name = "";
        internal bool destroyed;
        /// <summary>Assets (prefabs, registered resources) live outside the scene: no lifecycle, not found.</summary>
        internal bool asset;

        public Object()
        {
            Runtime.objects.Add(this);
        }

        internal virtual bool IsAsset => asset;

        public string name
        {
            get => this is Component c ? c.gameObject.m_name : m_name;
            set
            {
                if (this is Component c) c.gameObject.m_name = value;
                else m_name = value;
            }
        }

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        /// <summary>Takes effect at the end of the frame, or once t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Runtime.destroyQueue.Add((obj, Time.now + t));
        }

        public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.SetScene(SceneManager.DontDestroyHandle);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Newest first, as the engine lists them.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            for (int i = Runtime.objects.Count - 1; i >= 0; i--)
                if (Runtime.objects[i] is T t && Runtime.InActiveScene(t)) list.Add(t);
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, default);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Clone(original, parent, worldPositionStays, null, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, false, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, false, position, rotation);

        /// <summary>
        /// Copies the GameObject hierarchy of <paramref name="original"/> (or any other object) with the engine's
        /// serializer rules; references into the copied hierarchy point at the copies. The copy wakes when active.
        /// </summary>
        static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo is null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.m_name = original.m_name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Runtime.Send(copy, "Awake");
                    Runtime.Send(copy, "OnEnable");
                }
                return (T)copy;
            }

            var pairs = new List<(Component, Component)>();
            var root = CloneTree(srcGo, map, pairs);
            foreach (var (c, copy) in pairs) CopyFields(c, copy, map);
            root.m_name = srcGo.m_name + "(Clone)";
            var src = srcGo.transform;
            var t = root.transform;
            if (parent is null || worldStays)
            {
                t.localPosition = src.position;
                t.localRotation = src.rotation;
                t.localScale = src.lossyScale;
            }
            if (parent is not null) t.SetParent(parent, worldStays);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation;
            }
            root.SetAsset(parent is not null && parent.gameObject.asset);
            if (!root.asset)
            {
                root.SetScene(parent is not null ? parent.gameObject.sceneHandle : SceneManager.CreationHandle);
                Runtime.Activate(root);
            }
            return (T)map[original];
        }

        /// <summary>New GameObjects, Transforms and components (built as assets so nothing wakes yet).</summary>
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_name, true);
            if (src.transform is RectTransform) go.UseRectTransform();
            go.activeSelfField = src.activeSelfField;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            var st = src.transform;
            var t = go.transform;
            map[st] = t;
            pairs.Add((st, t));
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = go.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabledField = b.enabledField;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in st.children)
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>Copies the serialized fields; the core classes' own state is copied by CloneTree.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) ||
                    type == typeof(MonoBehaviour) || type == typeof(Transform)) continue;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        /// <summary>
        /// The engine's own types keep all their state; the game's fields follow the serializer: public or
        /// [SerializeField], not readonly or [NonSerialized], of a serializable type.
        /// </summary>
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (IsEngine(f.DeclaringType)) return true;
            if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return false;
            return IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngine(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) &&
                   !(t.Namespace ?? "").StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                // A null field of a [Serializable] class stays null in the copy. Unity's
                // serializer instead gives the clone a new default instance of that field's class.
                case null:
                case string:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case Delegate d:
                    return RemapDelegate(d, map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && IsEngine(type))) return v;
            // A plain serializable object reached twice maps to one shared copy here. Unity's
            // serializer, without [SerializeReference], writes each reference out separately, so
            // the clone gets distinct copies that no longer share state.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is IList list && type.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in list) l.Add(CopyValue(e, map));
                return l;
            }
            if (v is IDictionary dict)
            {
                var d = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) d[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return d;
            }
            if (!type.IsValueType && !IsEngine(type) && !IsSerializable(type)) return v;
            var copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
            if (!type.IsValueType) map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }

        /// <summary>A listener bound to an object of the copied hierarchy is bound to its copy.</summary>
        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var p = part.Target is Object o && map.TryGetValue(o, out var m)
                    ? Delegate.CreateDelegate(part.GetType(), m, part.Method)
                    : part;
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
