// Stand-in for UnityEngine's Resources, AssetBundle, AssetBundleManifest, TextAsset and ScriptableObject,
// and the loader of the plain asset forms (part of the engine stand-in, see README).
//
// PLAIN ASSET FORMS. Resources.Load("A/B") looks in Application.dataPath + "/Resources/A" for a file named
// "B" with any extension (names compare without case; ".meta" files are ignored). An asset's name is its
// file name without the last extension ("clip.mp4.bytes" is named "clip.mp4"). The same asset is returned
// on every load until the bundle is unloaded or Boot runs.
//   .prefab          a GameObject tree in JSON (below). Load returns the prefab itself: a template outside
//                    every scene (no Awake, no Update); Instantiate makes live copies. Loading a component
//                    type from a prefab gives that component of the prefab's root.
//   .asset           a ScriptableObject: {"type": "BottomIconsAsset", "allBottomIcons": ["Setting", "Hockey"]}
//                    ("type" may be left out when the caller asks for a concrete type). Awake and OnEnable run.
//   .png .jpg .jpeg  a Texture2D (new Texture2D(2,2) + LoadImage), or a Sprite covering it with a centred pivot
//                    when a Sprite is asked for. An empty file is a blank 1x1 texture.
//   .txt .xml .json .bytes .csv .html .htm .yaml .fnt   a TextAsset (text, bytes).
//   anything else    an asset made with its parameterless constructor and named after the file; its type is
//                    the "type" in its JSON, else given by the extension (.mat Material, .anim AnimationClip,
//                    .controller RuntimeAnimatorController, .shader Shader,
//                    .wav/.mp3/.ogg AudioClip, .mp4/.avi/.mov/.webm VideoClip, .mesh Mesh, .manifest
//                    AssetBundleManifest), else the type asked for. The file is empty or a JSON object of fields.
//                    A text file holding a JSON object also serves as such an asset when a non-text type
//                    is asked for.
// JSON FIELDS (prefab components, .asset and other assets): a key names a field (any visibility), a settable
// property or an "m_"-prefixed field. Values: numbers, strings, bools; enums by name (or number); vectors,
// quaternions (x,y,z,w or three Euler angles), colours and rects as arrays of numbers ([1,2,3], [r,g,b,a],
// [x,y,w,h]); arrays/lists as JSON arrays; [Serializable] classes as JSON objects; Unity objects as strings:
// "res:Path" a Resources asset of the field's type, "@" the prefab's root, "@Child/Grandchild" an object
// inside the same prefab (the GameObject, or its component of the field's type).
// PREFAB: {"name": "Root", "tag": "Untagged", "layer": 5, "active": true, "rect": true,
//          "transform": {"anchorMin": [0,0], "anchorMax": [1,1], "sizeDelta": [0,0], "localScale": [1,1,1]},
//          "components": [{"type": "UnityEngine.UI.Image", "sprite": "res:Sprites/bg", "color": [1,1,1,1]},
//                         {"type": "WeakNotice", "label": "@Label"}],
//          "children": [{"name": "Label", "components": [{"type": "UnityEngine.UI.Text", "text": "Hi"}]}]}
//   Component types by full or short name from any loaded assembly. "rect" (RectTransform instead of
//   Transform) defaults to true under a RectTransform parent or when a component requires one.
//   "transform" sets Transform/RectTransform properties in the order written (anchors and pivot first).
// ASSET BUNDLE: AssetBundle.LoadFromFile(path) opens the FOLDER at path; its files (sub-folders included)
// are the bundle's assets, in the forms above, found by file name (or by relative path). The manifest
// bundle holds a file "AssetBundleManifest" (e.g. AssetBundleManifest.json):
//   {"bundles": [{"name": "lordetra.common", "dependencies": []},
//                {"name": "lordetra.tablesetting", "dependencies": ["lordetra.common"]}]}
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];

        public TextAsset()
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static string Root
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        internal static void Reset()
        {
            s_Cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string file in AssetLoader.Find(Root, path))
            {
                Object o = AssetLoader.LoadFile(file, systemTypeInstance, s_Cache);
                if (o != null)
                {
                    return o;
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        }

        // Every asset of the type in the folder at path (sub-folders included), or the assets named by path.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string dir = AssetLoader.FindDirectory(Root, path);
            List<string> files = dir != null ? AssetLoader.AllFiles(dir) : AssetLoader.Find(Root, path);
            foreach (string file in files)
            {
                Object o = AssetLoader.LoadFile(file, systemTypeInstance, s_Cache);
                if (o != null)
                {
                    found.Add(o);
                }
            }
            return found.ToArray();
        }

        // The asset is loaded at once; the request completes at the end of the frame.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            Load(path, type);
            r.CompleteAtEndOfFrame();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.CompleteAtEndOfFrame();
            return op;
        }
    }

    // A plain bundle is a folder of assets in the plain forms (see the top of this file).
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Open = new List<AssetBundle>();
        string m_Folder;
        readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();

        internal static void Reset()
        {
            s_Open.Clear();
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path).TrimEnd('/');
            if (!Directory.Exists(full))
            {
                Debug.LogError(File.Exists(full) ? "Unable to read header from archive file: " + path : "Unable to open archive file: " + path);
                return null;
            }
            if (s_Open.Exists(b => b.m_Folder == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.m_Folder = full;
            bundle.name = Path.GetFileName(full);
            s_Open.Add(bundle);
            return bundle;
        }

        List<string> Files()
        {
            return AssetLoader.AllFiles(m_Folder);
        }

        // By file name without extension, or by path inside the bundle (with or without extension).
        bool Matches(string file, string assetName)
        {
            string n = assetName.Replace('\\', '/').TrimStart('/');
            string rel = file.Substring(m_Folder.Length + 1);
            return string.Equals(Path.GetFileNameWithoutExtension(file), n, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(file), n, StringComparison.OrdinalIgnoreCase)
                || rel.EndsWith(n, StringComparison.OrdinalIgnoreCase)
                || Path.ChangeExtension(rel, null).EndsWith(n, StringComparison.OrdinalIgnoreCase);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed)
            {
                return null;
            }
            foreach (string file in Files())
            {
                if (Matches(file, name))
                {
                    Object o = AssetLoader.LoadFile(file, type, m_Cache);
                    if (o != null)
                    {
                        return o;
                    }
                }
            }
            return null;
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> found = new List<Object>();
            if (!m_Destroyed)
            {
                foreach (string file in Files())
                {
                    Object o = AssetLoader.LoadFile(file, type, m_Cache);
                    if (o != null)
                    {
                        found.Add(o);
                    }
                }
            }
            return found.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.m_Assets = LoadAllAssets();
            r.CompleteAtEndOfFrame();
            return r;
        }

        // With true, the assets loaded from the bundle are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Cache.Values)
                {
                    DestroyImmediate(o);
                }
            }
            m_Cache.Clear();
            s_Open.Remove(this);
            m_Destroyed = true;
        }
    }

    public class AssetBundleManifest : Object
    {
        [Serializable]
        internal class Entry
        {
            public string name;
            public string[] dependencies = new string[0];
        }

        [SerializeField]
        Entry[] bundles = new Entry[0];

        // Direct and indirect dependencies.
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Add(assetBundleName, all);
            all.Remove(assetBundleName);
            return all.ToArray();
        }

        void Add(string bundle, List<string> all)
        {
            Entry e = Array.Find(bundles, b => string.Equals(b.name, bundle, StringComparison.OrdinalIgnoreCase));
            if (e == null)
            {
                return;
            }
            foreach (string d in e.dependencies)
            {
                if (!all.Contains(d))
                {
                    all.Add(d);
                    Add(d, all);
                }
            }
        }
    }

    internal static class AssetLoader
    {
        enum Kind
        {
            Prefab,
            Image,
            Text,
            Other
        }

        static readonly string[] s_Images = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_Texts = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, string> s_ByExtension = new Dictionary<string, string>
        {
            { ".mat", "UnityEngine.Material" },
            { ".anim", "UnityEngine.AnimationClip" },
            { ".controller", "UnityEngine.RuntimeAnimatorController" },
            { ".shader", "UnityEngine.Shader" },
            { ".wav", "UnityEngine.AudioClip" },
            { ".mp3", "UnityEngine.AudioClip" },
            { ".ogg", "UnityEngine.AudioClip" },
            { ".mp4", "UnityEngine.Video.VideoClip" },
            { ".avi", "UnityEngine.Video.VideoClip" },
            { ".mov", "UnityEngine.Video.VideoClip" },
            { ".webm", "UnityEngine.Video.VideoClip" },
            { ".mesh", "UnityEngine.Mesh" },
            { ".manifest", "UnityEngine.AssetBundleManifest" }
        };
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static Kind KindOf(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab")
            {
                return Kind.Prefab;
            }
            if (Array.IndexOf(s_Images, ext) >= 0)
            {
                return Kind.Image;
            }
            return Array.IndexOf(s_Texts, ext) >= 0 ? Kind.Text : Kind.Other;
        }

        static string Name(string file)
        {
            return Path.GetFileNameWithoutExtension(file);
        }

        // ---------- files ----------

        internal static string FindDirectory(string root, string path)
        {
            string dir = root;
            foreach (string part in path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                string next = Path.Combine(dir, part);
                if (!Directory.Exists(next))
                {
                    next = Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                }
                if (next == null)
                {
                    return null;
                }
                dir = next;
            }
            return Directory.Exists(dir) ? dir : null;
        }

        // The files a Resources path names (same name, any extension), exact-case matches first.
        internal static List<string> Find(string root, string path)
        {
            List<string> found = new List<string>();
            path = path.Replace('\\', '/').Trim('/');
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(root, slash < 0 ? "" : path.Substring(0, slash));
            string name = path.Substring(slash + 1);
            if (dir == null)
            {
                return found;
            }
            foreach (string f in Directory.GetFiles(dir))
            {
                if (!f.EndsWith(".meta") && string.Equals(Name(f), name, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(f);
                }
            }
            found.Sort((a, b) => (Name(a) == name ? 0 : 1) - (Name(b) == name ? 0 : 1));
            return found;
        }

        internal static List<string> AllFiles(string dir)
        {
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.RemoveAll(f => f.EndsWith(".meta"));
            files.Sort(StringComparer.Ordinal);
            return files;
        }

        // ---------- types ----------

        // A type by full or short name from the loaded assemblies (the project's Assembly-CSharp loaded if needed).
        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.FullName + "|" + name;
            Type found;
            if (s_Types.TryGetValue(key, out found))
            {
                return found;
            }
            found = Search(name, baseType);
            if (found == null)
            {
                try
                {
                    Assembly.Load("Assembly-CSharp");
                    found = Search(name, baseType);
                }
                catch (IOException)
                {
                }
            }
            if (found != null)
            {
                s_Types[key] = found;
            }
            return found;
        }

        static Type Search(string name, Type baseType)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                Type t = a.GetType(name);
                if (t != null && baseType.IsAssignableFrom(t))
                {
                    return t;
                }
            }
            foreach (Assembly a in assemblies)
            {
                string an = a.GetName().Name;
                if (an == "mscorlib" || an == "netstandard" || an.StartsWith("System") || an.StartsWith("Mono.") || an.StartsWith("Microsoft."))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t) && !t.IsGenericTypeDefinition)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        static bool Creatable(Type t)
        {
            return !t.IsAbstract && t != typeof(Object) && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t);
        }

        static JsonObject ReadJson(string file)
        {
            string text = File.ReadAllText(file).Trim().TrimStart('\uFEFF');
            try
            {
                return text.StartsWith("{") ? Json.Parse(text) as JsonObject : null;
            }
            catch (ArgumentException e)
            {
                Debug.LogError(file + ": " + e.Message);
                return null;
            }
        }

        // ---------- loading ----------

        // The file as an asset of the wanted type, or null when it cannot be one.
        internal static Object LoadFile(string file, Type want, Dictionary<string, Object> cache)
        {
            Kind kind = KindOf(file);
            if (kind == Kind.Prefab)
            {
                bool component = typeof(Component).IsAssignableFrom(want);
                if (!want.IsAssignableFrom(typeof(GameObject)) && !component)
                {
                    return null;
                }
                GameObject go = (GameObject)Cached(cache, file, "prefab", () => BuildPrefab(file));
                return component ? go.GetComponent(want) : (Object)go;
            }
            if (kind == Kind.Image)
            {
                if (want.IsAssignableFrom(typeof(Texture2D)))
                {
                    return Cached(cache, file, "texture", () => LoadTexture(file));
                }
                if (want == typeof(Sprite))
                {
                    Texture2D tex = (Texture2D)Cached(cache, file, "texture", () => LoadTexture(file));
                    return Cached(cache, file, "sprite", () =>
                    {
                        Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        s.name = Name(file);
                        return s;
                    });
                }
                return null;
            }
            if (kind == Kind.Text && want.IsAssignableFrom(typeof(TextAsset)))
            {
                return Cached(cache, file, "text", () =>
                {
                    TextAsset t = new TextAsset(File.ReadAllBytes(file));
                    t.name = Name(file);
                    return t;
                });
            }
            JsonObject json = new FileInfo(file).Length > 0 ? ReadJson(file) : null;
            if (kind == Kind.Text && json == null)
            {
                return null;
            }
            Type type = null;
            string typeName = json == null ? null : json.Get("type") as string;
            string byExtension;
            if (typeName != null)
            {
                type = FindType(typeName, typeof(Object));
                if (type == null)
                {
                    Debug.LogWarning("Asset " + file + ": unknown type " + typeName);
                }
            }
            else if (kind == Kind.Other && s_ByExtension.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out byExtension))
            {
                type = FindType(byExtension, typeof(Object));
            }
            if (type == null && Creatable(want))
            {
                type = want;
            }
            if (type == null || !want.IsAssignableFrom(type) || !Creatable(type))
            {
                return null;
            }
            return Cached(cache, file, type.FullName, () => CreateAsset(file, type, json));
        }

        static Object Cached(Dictionary<string, Object> cache, string file, string kind, Func<Object> make)
        {
            string key = file + "|" + kind;
            Object o;
            if (!cache.TryGetValue(key, out o) || o == null)
            {
                o = make();
                cache[key] = o;
            }
            return o;
        }

        static readonly ReadContext s_AssetContext = new ReadContext { Ref = ResourceRef, SkipKey = "type" };

        static object ResourceRef(string s, Type t)
        {
            if (s.StartsWith("res:"))
            {
                return Resources.Load(s.Substring(4), t);
            }
            Debug.LogWarning("Cannot resolve '" + s + "' (use res:Path or @Path)");
            return null;
        }

        static Object CreateAsset(string file, Type type, JsonObject json)
        {
            Object o = (Object)Serializer.Create(type);
            o.name = Name(file);
            if (json != null)
            {
                Serializer.Populate(o, json, s_AssetContext);
            }
            if (o is ScriptableObject)
            {
                Engine.Call(o, "Awake");
                Engine.Call(o, "OnEnable");
            }
            return o;
        }

        static Texture2D LoadTexture(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            Texture2D tex;
            if (bytes.Length == 0)
            {
                tex = new Texture2D(1, 1);
            }
            else
            {
                tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
            }
            tex.name = Name(file);
            return tex;
        }

        // ---------- prefabs ----------

        static GameObject BuildPrefab(string file)
        {
            JsonObject json = ReadJson(file) ?? new JsonObject();
            List<KeyValuePair<object, JsonObject>> fill = new List<KeyValuePair<object, JsonObject>>();
            GameObject root = BuildTree(json, null, false, fill);
            root.name = Name(file);
            ReadContext ctx = new ReadContext
            {
                SkipKey = "type",
                Ref = (s, t) =>
                {
                    if (!s.StartsWith("@"))
                    {
                        return ResourceRef(s, t);
                    }
                    string path = s.Substring(1).Trim('/');
                    Transform found = path.Length == 0 || path == "." ? root.transform : root.transform.Find(path);
                    if (found == null)
                    {
                        Debug.LogWarning("Prefab " + file + ": no object at " + s);
                        return null;
                    }
                    return Values.ObjectAs(found.gameObject, t);
                }
            };
            foreach (KeyValuePair<object, JsonObject> f in fill)
            {
                Serializer.Populate(f.Key, f.Value, ctx);
            }
            return root;
        }

        static bool RequiresRect(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 == typeof(RectTransform))
                {
                    return true;
                }
            }
            return false;
        }

        static GameObject BuildTree(JsonObject j, Transform parent, bool parentRect, List<KeyValuePair<object, JsonObject>> fill)
        {
            List<KeyValuePair<Type, JsonObject>> comps = new List<KeyValuePair<Type, JsonObject>>();
            bool rect = parentRect;
            foreach (object c in (j.Get("components") as List<object>) ?? new List<object>())
            {
                JsonObject cj = c as JsonObject;
                string typeName = cj == null ? null : cj.Get("type") as string;
                Type t = typeName == null ? null : FindType(typeName, typeof(Component));
                if (t == null)
                {
                    Debug.LogWarning("Prefab component type not found: " + typeName);
                    continue;
                }
                rect |= RequiresRect(t);
                comps.Add(new KeyValuePair<Type, JsonObject>(t, cj));
            }
            if (j.Get("rect") is bool)
            {
                rect = (bool)j.Get("rect");
            }
            GameObject go = new GameObject(j.Get("name") as string ?? "GameObject", rect, false);
            if (j.Get("active") is bool)
            {
                go.m_ActiveSelf = (bool)j.Get("active");
            }
            if (j.Get("tag") is string)
            {
                go.tag = (string)j.Get("tag");
            }
            if (j.Get("layer") != null)
            {
                go.layer = Convert.ToInt32(j.Get("layer"));
            }
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            List<Component> claimed = new List<Component>();
            foreach (KeyValuePair<Type, JsonObject> c in comps)
            {
                // A component already added as another's requirement is the one the entry describes.
                Component comp = go.m_Components.Find(x => x.GetType() == c.Key && !claimed.Contains(x) && !(x is Transform))
                    ?? Engine.AddComponent(go, c.Key);
                if (comp != null)
                {
                    claimed.Add(comp);
                    fill.Add(new KeyValuePair<object, JsonObject>(comp, c.Value));
                }
            }
            if (j.Get("transform") is JsonObject)
            {
                fill.Add(new KeyValuePair<object, JsonObject>(go.m_Transform, (JsonObject)j.Get("transform")));
            }
            foreach (object c in (j.Get("children") as List<object>) ?? new List<object>())
            {
                if (c is JsonObject)
                {
                    BuildTree((JsonObject)c, go.m_Transform, rect, fill);
                }
            }
            return go;
        }
    }
}
