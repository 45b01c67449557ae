// Stand-in for Unity's SceneManager: scenes are the builders the host registered by name
// (EngineHost.RegisterScene). A load takes effect at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal const int DontDestroyHandle = -1;
        internal int handle;
        internal string sceneName;

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        static int nextHandle = 1;
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        internal static readonly List<int> loaded = new List<int>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        internal static int ActiveHandle;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        internal static Scene SceneOf(int handle)
        {
            string n;
            if (handle == Scene.DontDestroyHandle) n = "DontDestroyOnLoad";
            else names.TryGetValue(handle, out n);
            return new Scene { handle = handle, sceneName = n };
        }

        public static Scene GetActiveScene() { return SceneOf(ActiveHandle); }

        public static Scene GetSceneByName(string name)
        {
            foreach (int h in loaded)
                if (names[h] == name) return SceneOf(h);
            return new Scene();
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!loaded.Contains(scene.handle)) return false;
            Scene old = GetActiveScene();
            ActiveHandle = scene.handle;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Check(sceneName);
            pending.Add(new PendingLoad { name = sceneName, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Check(sceneName);
            AsyncOperation op = new AsyncOperation();
            pending.Add(new PendingLoad { name = sceneName, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            if (!loaded.Contains(scene.handle)) return null;
            // Unloads at once and hands back an operation already done, where Unity unloads over
            // later frames.
            Unload(scene.handle);
            op.isDone = true;
            return op;
        }

        /// <summary>
        /// Throws for a scene the host has not registered, whereas Unity logs this message as an
        /// error, and its LoadSceneAsync then returns null.
        /// </summary>
        static void Check(string sceneName)
        {
            if (!EngineHost.scenes.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        static void Unload(int handle)
        {
            foreach (GameObject go in EngineHost.objects.ToArray())
                if (!go.destroyed && !go.isAsset && go.transform.parentField == null && go.sceneHandle == handle)
                    EngineHost.DestroyNow(go);
            loaded.Remove(handle);
            if (sceneUnloaded != null) sceneUnloaded(SceneOf(handle));
            if (ActiveHandle == handle && loaded.Count > 0) SetActiveScene(SceneOf(loaded[0]));
        }

        /// <summary>Runs the loads asked for since the last frame; an async load waits for allowSceneActivation.</summary>
        internal static void ProcessLoads()
        {
            foreach (PendingLoad p in pending.ToArray())
            {
                if (p.op != null && !p.op.allowSceneActivation)
                {
                    p.op.progress = 0.9f;
                    continue;
                }
                pending.Remove(p);
                Load(p.name, p.mode);
                if (p.op != null) p.op.isDone = true;
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
                foreach (int h in loaded.ToArray()) Unload(h);
            int handle = nextHandle++;
            names[handle] = sceneName;
            loaded.Add(handle);
            if (mode == LoadSceneMode.Single || ActiveHandle == 0 || !loaded.Contains(ActiveHandle)) ActiveHandle = handle;
            Scene scene = SceneOf(handle);
            int previous = ActiveHandle;
            ActiveHandle = handle;
            EngineHost.Build(EngineHost.scenes[sceneName]);
            ActiveHandle = previous;
            if (sceneLoaded != null) sceneLoaded(scene, mode);
            if (ActiveHandle == handle && old.handle != handle && activeSceneChanged != null) activeSceneChanged(old, scene);
        }

        internal static void Reset()
        {
            pending.Clear();
            loaded.Clear();
            names.Clear();
            ActiveHandle = 0;
        }
    }
}
