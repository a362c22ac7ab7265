// Stand-in for the Unity engine's scene management: scenes are built by builders the host
// registers; loads and unloads happen at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int handle;
        internal Scene(int handle) => this.handle = handle;

        public string name => SceneManager.loaded.TryGetValue(handle, out var name) ? name : null;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var o in Runtime.objects)
                if (o is GameObject g && !g.destroyed && !g.asset && g.sceneHandle == handle && g.transform.parentT is null) list.Add(g);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static readonly List<(string name, Action build)> builds = new List<(string, Action)>();
        internal static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
        static readonly List<(int index, int unloadHandle, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, int, LoadSceneMode, AsyncOperation)>();
        static int activeHandle, buildingHandle, nextHandle;

        /// <summary>The scene new objects go into: the one being built, else the active one.</summary>
        internal static int CreationHandle => buildingHandle != 0 ? buildingHandle : activeHandle;

        static SceneManager() => Reset();

        internal static void Reset()
        {
            builds.Clear();
            loaded.Clear();
            pending.Clear();
            nextHandle = 1;
            activeHandle = nextHandle++;
            buildingHandle = 0;
            loaded[activeHandle] = "";
            loaded[DontDestroyHandle] = "DontDestroyOnLoad";
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var pair in loaded)
                if (pair.Value == name && pair.Key != DontDestroyHandle) return new Scene(pair.Key);
            return default;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(builds.FindIndex(b => b.name == sceneName), mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= builds.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((sceneBuildIndex, 0, mode, op));
            return op;
        }

        /// <summary>Destroys the scene's objects at the end of the frame; null when no such scene is loaded.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            // This stub only checks that the scene is loaded, while Unity refuses to unload the
            // last loaded scene, so here the only loaded scene can be unloaded.
            if (!loaded.ContainsKey(scene.handle)) return null;
            var op = new AsyncOperation();
            pending.Add((-1, scene.handle, LoadSceneMode.Additive, op));
            return op;
        }

        internal static void ProcessPending()
        {
            // Every queued load and unload finishes in this one pass, in the order requested, and
            // its operation completes at once, whereas Unity's asynchronous loads can take several
            // frames.
            while (pending.Count > 0)
            {
                var (index, unloadHandle, mode, op) = pending[0];
                pending.RemoveAt(0);
                if (index < 0) Unload(unloadHandle);
                else Load(index, mode);
                op.Complete();
            }
        }

        /// <summary>Loads now: a single load first destroys every scene object but the DontDestroyOnLoad ones.</summary>
        internal static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var handle in new List<int>(loaded.Keys))
                    if (handle != DontDestroyHandle) Unload(handle);
            }
            int h = nextHandle++;
            loaded[h] = builds[index].name;
            if (mode == LoadSceneMode.Single) activeHandle = h;
            buildingHandle = h;
            try
            {
                builds[index].build();
            }
            finally
            {
                buildingHandle = 0;
            }
        }

        static void Unload(int handle)
        {
            foreach (var root in new Scene(handle).GetRootGameObjects()) Runtime.DestroyNow(root);
            loaded.Remove(handle);
            if (handle == activeHandle)
            {
                foreach (var key in loaded.Keys)
                    if (key != DontDestroyHandle) activeHandle = key;
            }
        }
    }
}
