// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode, SceneUtility).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode; public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        SceneManager.SceneData Data => SceneManager.Get(m_Handle);
        public bool IsValid() => Data != null;
        public string name { get => Data?.Name; set { if (Data != null) Data.Name = value; } }
        public string path => Data == null ? "" : "Assets/Scenes/" + Data.Name + ".unity";
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data != null && Data.Loaded;
        public bool isDirty => false;
        public bool isSubScene { get; set; }
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var h = m_Handle; return EngineHost.Roots().Where(g => g.m_Scene.m_Handle == h).ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public class SceneManager
    {
        internal sealed class SceneData { public int Handle; public string Name; public int BuildIndex; public bool Loaded; }

        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<Action> s_Pending = new List<Action>();
        static int s_NextHandle = 1;
        static int s_Active;
        internal const int DontDestroyHandle = -1;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData Get(int handle)
        {
            if (handle == DontDestroyHandle) return s_DontDestroy;
            EnsureInitial();
            return s_Scenes.FirstOrDefault(s => s.Handle == handle);
        }
        static readonly SceneData s_DontDestroy = new SceneData { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
        internal static Scene DontDestroyScene => new Scene(DontDestroyHandle);

        static void EnsureInitial()
        {
            if (s_Scenes.Count > 0) return;
            var d = new SceneData { Handle = s_NextHandle++, Name = EngineHost.BuildScenes.Count > 0 ? EngineHost.BuildScenes[0] : "Main", BuildIndex = 0, Loaded = true };
            s_Scenes.Add(d);
            s_Active = d.Handle;
        }

        public static int sceneCount { get { EnsureInitial(); return s_Scenes.Count; } }
        public static int sceneCountInBuildSettings => EngineHost.BuildScenes.Count;
        public static Scene GetActiveScene() { EnsureInitial(); return new Scene(s_Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            s_Active = scene.m_Handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { EnsureInitial(); return new Scene(s_Scenes[index].Handle); }
        public static Scene GetSceneByName(string name) { EnsureInitial(); var d = s_Scenes.FirstOrDefault(s => s.Name == name); return new Scene(d?.Handle ?? 0); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { EnsureInitial(); var d = s_Scenes.FirstOrDefault(s => s.BuildIndex == buildIndex); return new Scene(d?.Handle ?? 0); }
        public static Scene GetSceneByPath(string scenePath) => GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(scenePath));
        public static Scene CreateScene(string sceneName)
        {
            EnsureInitial();
            var d = new SceneData { Handle = s_NextHandle++, Name = sceneName, BuildIndex = -1, Loaded = true };
            s_Scenes.Add(d);
            return new Scene(d.Handle);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go != null && go.transform.parent == null) go.m_Scene = scene; }

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < EngineHost.BuildScenes.Count ? EngineHost.BuildScenes[buildIndex] : "Scene" + buildIndex;
        static int IndexOf(string name)
        {
            var n = System.IO.Path.GetFileNameWithoutExtension(name ?? "");
            return EngineHost.BuildScenes.FindIndex(s => s == n || s == name);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(System.IO.Path.GetFileNameWithoutExtension(sceneName), IndexOf(sceneName), mode, null);
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { LoadScene(sceneName, parameters.loadSceneMode); return default; }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(NameOf(sceneBuildIndex), sceneBuildIndex, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = new AsyncOperation(); Queue(System.IO.Path.GetFileNameWithoutExtension(sceneName), IndexOf(sceneName), mode, op); return op; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { var op = new AsyncOperation(); Queue(NameOf(sceneBuildIndex), sceneBuildIndex, mode, op); return op; }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            var op = new AsyncOperation();
            lock (s_Pending) s_Pending.Add(() => { Unload(scene); op.SetDone(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        [Obsolete] public static bool UnloadScene(string sceneName) { Unload(GetSceneByName(sceneName)); return true; }
        [Obsolete] public static bool UnloadScene(Scene scene) { Unload(scene); return true; }

        // Loads take two frames: progress 0.5 then 0.9; the scene becomes active when allowSceneActivation is true.
        static void Queue(string name, int buildIndex, LoadSceneMode mode, AsyncOperation op)
        {
            int frames = 0;
            Action step = null;
            step = () =>
            {
                frames++;
                if (op != null && (frames < 2 || !op.allowSceneActivation))
                {
                    op.progress = frames < 2 ? 0.5f : 0.9f;
                    lock (s_Pending) s_Pending.Add(step);
                    return;
                }
                Load(name, buildIndex, mode);
                op?.SetDone();
            };
            lock (s_Pending) s_Pending.Add(step);
        }

        internal static void Tick()
        {
            Action[] list;
            lock (s_Pending) { list = s_Pending.ToArray(); s_Pending.Clear(); }
            foreach (var a in list)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Load(string name, int buildIndex, LoadSceneMode mode)
        {
            EnsureInitial();
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Scenes.ToArray()) Unload(new Scene(s.Handle), true);
            var d = new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex, Loaded = true };
            s_Scenes.Add(d);
            var scene = new Scene(d.Handle);
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single) s_Active = d.Handle;
            Time.LevelLoaded();
            var builder = EngineHost.SceneBuilder;
            if (builder != null)
            {
                int previous = s_Active;
                s_Active = d.Handle;
                try { builder(scene); } catch (Exception e) { Debug.LogException(e); }
                if (mode != LoadSceneMode.Single) s_Active = previous;
            }
            if (mode == LoadSceneMode.Single && old != scene) activeSceneChanged?.Invoke(old, scene);
            // as the engine does, a handler that throws is logged and the others still run
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try { handler(scene, mode); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Unload(Scene scene, bool forLoad = false)
        {
            var d = Get(scene.m_Handle);
            if (d == null || d.Handle == DontDestroyHandle) return;
            foreach (var root in scene.GetRootGameObjects()) EngineHost.DestroyNow(root);
            d.Loaded = false;
            s_Scenes.Remove(d);
            if (s_Active == d.Handle && !forLoad && s_Scenes.Count > 0) s_Active = s_Scenes[0].Handle;
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ResetState()
        {
            s_Scenes.Clear();
            lock (s_Pending) s_Pending.Clear();
            s_Active = 0;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < EngineHost.BuildScenes.Count ? "Assets/Scenes/" + EngineHost.BuildScenes[buildIndex] + ".unity" : "";
        public static int GetBuildIndexByScenePath(string scenePath) => EngineHost.BuildScenes.IndexOf(System.IO.Path.GetFileNameWithoutExtension(scenePath ?? ""));
    }
}
