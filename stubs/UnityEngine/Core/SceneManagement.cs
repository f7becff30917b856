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
        Single = 0
    }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name;
        public int buildIndex;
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

        public int handle
        {
            get { return m_Data == null ? 0 : m_Data.handle; }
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

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        // The operation's progress goes 0.45, 0.9 over two frames; the scene activates on the next frame that allows it.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Queue(s_Build.IndexOf(sceneName), sceneName);
        }

        static AsyncOperation Queue(int index, string what)
        {
            if (index < 0 || index >= s_Build.Count)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine.AddPending(() =>
            {
                if (op.m_Progress < 0.9f)
                {
                    op.m_Progress = System.Math.Min(0.9f, op.m_Progress + 0.45f);
                    return false;
                }
                if (!op.allowSceneActivation)
                {
                    return false;
                }
                Load(index);
                op.Complete();
                return true;
            });
            return op;
        }

        static void Load(int index)
        {
            SceneData scene = new SceneData { name = s_Build[index], buildIndex = index };
            SceneData old = s_Active;
            foreach (SceneData s in s_Loaded.ToArray())
            {
                foreach (GameObject root in s.roots.ToArray())
                {
                    Object.DestroyImmediate(root);
                }
            }
            s_Loaded.Clear();
            s_Loaded.Add(scene);
            s_Active = scene;
            Raise(sceneUnloaded, new Scene(old));
            Raise(activeSceneChanged, new Scene(old), new Scene(scene));
            RaiseLoaded(scene, LoadSceneMode.Single);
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
