// Stand-in for the Unity engine's host side: what the engine does around the scripts, driven
// by the example and the tests: reset, assets, scenes, frames, input, contacts, clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Game-time length of one frame before timeScale.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Forgets every object, asset, scene and timer; PlayerPrefs are read again from the new path.</summary>
        public static void Reset(string persistentDataPath)
        {
            Runtime.Clear();
            Resources.registry.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
        }

        /// <summary>A prefab: outside the scene, no lifecycle; children parented under it are assets too.</summary>
        public static GameObject NewAsset(string name) => new GameObject(name, true);

        /// <summary>Registers the asset for Resources.Load/LoadAll under that path and takes it out of the scene.</summary>
        public static T RegisterAsset<T>(string resourcesPath, T asset) where T : Object
        {
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go is not null) go.SetAsset(true);
            else asset.asset = true;
            Resources.registry.Add((resourcesPath, asset));
            return asset;
        }

        /// <summary>Build index = registration order.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.builds.Add((name, build));

        public static void LoadFirstScene()
        {
            SceneManager.Load(0, LoadSceneMode.Single);
            Runtime.Compact();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Runtime.Frame(FrameTime);
        }

        /// <summary>Steps the frames that make up that many seconds of unscaled time.</summary>
        public static void RunSeconds(float seconds) => Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        public static void SetPointer(bool down, Vector3 position) => Input.SetPointer(down, position);

        /// <summary>OnTriggerEnter or OnCollisionEnter on both sides (a and b are colliders or carry one).</summary>
        public static void Contact(Component a, Component b, Vector3 relativeVelocity) =>
            Physics.Contact(a as Collider ?? a.GetComponent<Collider>(), b as Collider ?? b.GetComponent<Collider>(), relativeVelocity);

        /// <summary>Invokes onClick when the button is interactable and active; returns whether it did.</summary>
        public static bool Click(UI.Button button)
        {
            if (!button || !button.interactable || !button.isActiveAndEnabled) return false;
            button.onClick.Invoke();
            return true;
        }

        public static void SetFocus(bool focus) => BroadcastAll("OnApplicationFocus", focus);

        public static void SetPause(bool pause) => BroadcastAll("OnApplicationPause", pause);

        static void BroadcastAll(string message, object arg)
        {
            foreach (var b in Runtime.behaviours.ToArray())
                if (b.enableCalled && !b.destroyed && !b.IsAsset) Runtime.Send(b, message, arg);
        }

        /// <summary>Sets a field (private and inherited too) by name as the serializer does: an object given for a
        /// component field gives its component of that type, lists and arrays take any sequence, numbers and enums convert.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        ?? type.GetField($"<{field}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, Convert(value, f.FieldType));
                return target;
            }
            throw new MissingFieldException(target.GetType().FullName, field);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            var go = value as GameObject ?? (value as Component)?.gameObject;
            if (go is not null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (go is not null && type == typeof(GameObject)) return go;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            var implicitOp = type.GetMethod("op_Implicit", new[] { value.GetType() });
            if (implicitOp != null && implicitOp.ReturnType == type) return implicitOp.Invoke(null, new[] { value });
            if (value is IEnumerable items && !(value is string))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in items) list.Add(Convert(item, element));
                if (!type.IsArray) return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return System.Convert.ChangeType(value, type);
        }

        /// <summary>Every live scene object, active or not.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var o in Runtime.objects)
                if (o is GameObject g && !g.destroyed && !g.asset) list.Add(g);
            return list;
        }
    }
}
