// Stand-in for Unity's SceneManagement: Scene, LoadSceneMode, SceneManager (sync/async loads, sceneLoaded); the host builds a scene's objects.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        SceneManager.SceneData Data { get { return SceneManager.Get(m_Handle); } }

        public int handle { get { return m_Handle; } }
        public string name { get { var d = Data; return d != null ? d.name : null; } }
        public string path { get { var d = Data; return d != null ? d.path : null; } }
        public int buildIndex { get { var d = Data; return d != null ? d.buildIndex : -1; } }
        public bool isLoaded { get { var d = Data; return d != null && d.loaded; } }
        public bool IsValid() { return Data != null; }
        public int rootCount { get { return Engine.Roots(m_Handle).Count; } }
        /// <summary>
        /// Roots are returned for any handle here, even for a scene that is not loaded or not
        /// valid, whereas Unity's GetRootGameObjects throws an ArgumentException when the scene is
        /// not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return Engine.Roots(m_Handle).ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(Engine.Roots(m_Handle)); }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public class SceneManager
    {
        internal class SceneData { public string name, path; public int buildIndex; public bool loaded; }

        internal const int DontDestroyHandle = -1;
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<string> s_BuildNames = new List<string>();
        static readonly List<KeyValuePair<AsyncOperation, Action>> s_Async = new List<KeyValuePair<AsyncOperation, Action>>();
        static readonly List<Action> s_Pending = new List<Action>();
        static int s_NextHandle;
        static int s_Active;
        static int s_Creation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { ResetScenes(); }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_BuildNames.Clear();
            s_Async.Clear();
            s_Pending.Clear();
            sceneLoaded = null;
            s_Scenes[DontDestroyHandle] = new SceneData { name = "DontDestroyOnLoad", path = "", buildIndex = -1, loaded = true };
            s_NextHandle = 1;
            s_Active = s_NextHandle++;
            s_Scenes[s_Active] = new SceneData { name = "Untitled", path = "", buildIndex = -1, loaded = true };
            s_Creation = 0;
        }

        internal static SceneData Get(int handle)
        {
            SceneData d;
            return s_Scenes.TryGetValue(handle, out d) ? d : null;
        }

        // Scene that newly created objects belong to.
        internal static int CreationHandle { get { return s_Creation != 0 ? s_Creation : s_Active; } }

        public static int sceneCount { get { int n = 0; foreach (var kv in s_Scenes) if (kv.Key > 0 && kv.Value.loaded) n++; return n; } }
        public static int sceneCountInBuildSettings { get { return s_BuildNames.Count; } }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle <= 0) return false;
            s_Active = scene.handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var kv in s_Scenes) if (kv.Key > 0 && kv.Value.loaded && (kv.Value.name == name || kv.Value.path == name)) return new Scene(kv.Key);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (string.IsNullOrEmpty(sceneName)) { Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index -1"); return; }
            s_Pending.Add(() => DoLoad(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (string.IsNullOrEmpty(sceneName)) { Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index -1"); return null; }
            var op = new AsyncOperation(false);
            s_Async.Add(new KeyValuePair<AsyncOperation, Action>(op, () => DoLoad(sceneName, mode)));
            return op;
        }

        static string NameOf(int index)
        {
            if (index >= 0 && index < s_BuildNames.Count) return s_BuildNames[index];
            Debug.LogError("Cannot load scene: Invalid build index " + index);
            return null;
        }

        // LoadScene loads at the end of the current frame (or of the next one, when called between frames).
        // Called once per frame: async loads reach 0.9 over two frames, then load once activation is allowed.
        internal static void UpdateAsync()
        {
            foreach (var kv in s_Async.ToArray())
            {
                var op = kv.Key;
                if (op.m_Progress < 0.9f) { op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.45f); continue; }
                if (!op.allowSceneActivation) continue;
                s_Async.Remove(kv);
                kv.Value();
                op.Complete();
                break;
            }
        }

        internal static void ProcessPending()
        {
            for (int round = 0; round < 8 && s_Pending.Count > 0; round++)
            {
                var list = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (var a in list) a();
            }
        }

        static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            string name = sceneName, path;
            if (sceneName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) || sceneName.Contains("/"))
            {
                path = sceneName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) ? sceneName : sceneName + ".unity";
                name = Path.GetFileNameWithoutExtension(path);
            }
            else path = "Assets/" + sceneName + ".unity";

            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.LiveGameObjects())
                    if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && go.m_SceneHandle != DontDestroyHandle)
                        Engine.DestroyNow(go);
                // Earlier scenes stay in the table with loaded cleared, so a Scene value kept from
                // before still reports IsValid() as true; in Unity a scene unloaded by a Single
                // load is no longer valid.
                foreach (var kv in s_Scenes) if (kv.Key > 0) kv.Value.loaded = false;
            }
            int index = s_BuildNames.IndexOf(name);
            // A name that is not in the build list is appended and loaded anyway, whereas Unity
            // logs an error and loads nothing for a scene missing from the build settings.
            if (index < 0) { s_BuildNames.Add(name); index = s_BuildNames.Count - 1; }
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneData { name = name, path = path, buildIndex = index, loaded = true };
            if (mode == LoadSceneMode.Single) { s_Active = handle; Time.s_LevelLoadTime = Time.s_Time; }
            int prevCreation = s_Creation;
            s_Creation = handle;
            try
            {
                var builder = EngineHost.SceneBuilder;
                Engine.s_SceneBuilding = true;
                // The scene's objects come only from the host's builder callback, called with the
                // bare name; no scene file is read, and with no builder set the new scene stays
                // empty.
                if (builder != null) builder(name);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Creation = prevCreation; Engine.s_SceneBuilding = false; }
            foreach (var root in Engine.Roots(handle)) Engine.RefreshTree(root);
            var loaded = sceneLoaded;
            if (loaded != null)
            {
                try { loaded(new Scene(handle), mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
