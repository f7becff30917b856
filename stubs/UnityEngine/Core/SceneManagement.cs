// Stand-in for UnityEngine.SceneManagement (part of the engine stand-in, see README).
// Scenes have no content here: loading one destroys the roots of the loaded scenes (not those kept by
// DontDestroyOnLoad), makes the new scene active and raises the events. Build indices follow the boot
// scene (0) and the scene names the code loads.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name;
        public int buildIndex;
        public bool loaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data == null ? null : m_Data.name; }
        }

        public int buildIndex
        {
            get { return m_Data == null ? -1 : m_Data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.loaded; }
        }

        public string path
        {
            get { return m_Data == null ? "" : "Assets/Scenes/" + m_Data.name + ".unity"; }
        }

        public int rootCount
        {
            get { return m_Data == null ? 0 : m_Data.roots.Count; }
        }

        public int handle
        {
            get { return m_Data == null ? 0 : m_Data.handle; }
        }

        public bool IsValid()
        {
            return m_Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return m_Data == null ? new GameObject[0] : m_Data.roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Data == b.m_Data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Data != b.m_Data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && (Scene)other == this;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public class SceneManager
    {
        static readonly string[] s_Known = { "TempScene", "LordeTraProject", "Book", "Timeline", "WorkingDesk" };
        static readonly List<string> s_Build = new List<string>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active;
        internal static SceneData s_DontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            Reset("Main");
        }

        internal static void Reset(string bootScene)
        {
            s_Build.Clear();
            s_Build.Add(bootScene);
            foreach (string n in s_Known)
            {
                if (n != bootScene)
                {
                    s_Build.Add(n);
                }
            }
            s_Loaded.Clear();
            s_Active = new SceneData { name = bootScene, buildIndex = 0 };
            s_Loaded.Add(s_Active);
            s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        // Loaded scenes, then the DontDestroyOnLoad scene.
        internal static List<SceneData> AllScenes()
        {
            List<SceneData> all = new List<SceneData>(s_Loaded);
            all.Add(s_DontDestroy);
            return all;
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static int sceneCountInBuildSettings
        {
            get { return s_Build.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Find(s => s.name == name));
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Loaded[index]);
        }

        // Loads at the end of the current frame (the next frame when called between frames).
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(s_Build.IndexOf(sceneName), sceneName, mode, false);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Queue(sceneBuildIndex, sceneBuildIndex.ToString(), mode, false);
        }

        // progress goes 0.45, 0.9 over two frames; the scene activates on the next frame that allows it.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Queue(s_Build.IndexOf(sceneName), sceneName, LoadSceneMode.Single, true);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Queue(sceneBuildIndex, sceneBuildIndex.ToString(), LoadSceneMode.Single, true);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Queue(s_Build.IndexOf(sceneName), sceneName, mode, true);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return Queue(sceneBuildIndex, sceneBuildIndex.ToString(), mode, true);
        }

        static AsyncOperation Queue(int index, string what, LoadSceneMode mode, bool async)
        {
            if (index < 0 || index >= s_Build.Count)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine.AddPending(() =>
            {
                if (async && op.m_Progress < 0.9f)
                {
                    op.m_Progress = System.Math.Min(0.9f, op.m_Progress + 0.45f);
                    return false;
                }
                if (!op.allowSceneActivation)
                {
                    return false;
                }
                Load(index, mode);
                op.Complete();
                return true;
            });
            return op;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            SceneData scene = new SceneData { name = s_Build[index], buildIndex = index };
            if (mode == LoadSceneMode.Additive)
            {
                s_Loaded.Add(scene);
                RaiseLoaded(scene, mode);
                return;
            }
            SceneData old = s_Active;
            foreach (SceneData s in s_Loaded.ToArray())
            {
                foreach (GameObject root in s.roots.ToArray())
                {
                    Object.DestroyImmediate(root);
                }
                s.loaded = false;
            }
            s_Loaded.Clear();
            s_Loaded.Add(scene);
            s_Active = scene;
            Raise(sceneUnloaded, new Scene(old));
            Raise(activeSceneChanged, new Scene(old), new Scene(scene));
            RaiseLoaded(scene, mode);
        }

        internal static void RaiseLoaded(SceneData scene, LoadSceneMode mode)
        {
            Raise(sceneLoaded, new Scene(scene), mode);
        }

        // Each handler runs on its own; an exception is logged and the others still run.
        static void Raise(System.Delegate handlers, params object[] args)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (System.Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }
}
