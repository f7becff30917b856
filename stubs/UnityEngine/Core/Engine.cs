// Internal core of the engine stand-in: live objects, the MonoBehaviour lifecycle, the frame loop,
// coroutines, the destroy queue and pending asynchronous work (part of the engine stand-in, see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        // Live components in creation order (Update order). Destroyed ones are dropped at frame start.
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Func<bool>> s_Pending = new List<Func<bool>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static bool s_FirstSceneRaised;

        // ---------- reset ----------

        internal static void Reset(string sceneName)
        {
            foreach (GameObject go in AllGameObjects())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Components.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_Pending.Clear();
            s_FirstSceneRaised = false;
            SceneManager.Reset(sceneName);
        }

        // ---------- objects ----------

        internal static void InitGameObject(GameObject go, bool rect, bool live)
        {
            Transform t = rect ? new RectTransform() : (Transform)Activator.CreateInstance(typeof(Transform), true);
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Add(t);
            go.m_Live = live;
            if (live)
            {
                s_Components.Add(t);
                go.m_Scene = SceneManager.s_Active;
                go.m_Scene.roots.Add(go);
            }
        }

        // Prefab clones are built detached, then made live here: registered and, if active, woken.
        internal static void MakeLive(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Gather(root, all);
            foreach (GameObject go in all)
            {
                go.m_Live = true;
                s_Components.AddRange(go.m_Components);
            }
            if (root.m_Transform.m_Parent == null)
            {
                root.m_Scene = SceneManager.s_Active;
                root.m_Scene.roots.Add(root);
            }
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.m_Transform.m_Children)
            {
                Gather(c.gameObject, into);
            }
        }

        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (SceneData s in SceneManager.AllScenes())
            {
                foreach (GameObject root in s.roots)
                {
                    Gather(root, all);
                }
            }
            return all;
        }

        internal static bool ActiveChain(GameObject go)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.m_ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add " + (type == null ? "null" : type.FullName) + " to " + go.name);
                return null;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                if (type == typeof(RectTransform))
                {
                    EnsureRect(go);
                }
                return go.m_Transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type rt = r.m_Type0;
                if (rt == typeof(RectTransform))
                {
                    EnsureRect(go);
                }
                else if (rt != null && rt != typeof(Transform) && !rt.IsAbstract && go.GetComponent(rt) == null)
                {
                    AddComponent(go, rt);
                }
            }
            Component c;
            try
            {
                c = (Component)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : Serializer.Create(type));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (go.m_Live)
            {
                s_Components.Add(c);
                if (go.activeInHierarchy)
                {
                    Wake(c);
                }
            }
            return c;
        }

        // Replaces a plain Transform by a RectTransform (what Unity does when a UI component is added).
        internal static void EnsureRect(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform)
            {
                return;
            }
            RectTransform r = new RectTransform();
            r.m_GameObject = go;
            r.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = r;
            }
            r.m_Children.AddRange(old.m_Children);
            foreach (Transform c in r.m_Children)
            {
                c.m_Parent = r;
            }
            r.m_LocalRotation = old.m_LocalRotation;
            r.m_LocalScale = old.m_LocalScale;
            r.SetLocalPosition(old.m_LocalPosition);
            go.m_Components[go.m_Components.IndexOf(old)] = r;
            go.m_Transform = r;
            old.m_Destroyed = true;
            if (go.m_Live)
            {
                s_Components.Add(r);
            }
        }

        internal static T[] Collect<T>(GameObject go, bool recurse, bool includeInactive, Type type = null)
        {
            List<T> found = new List<T>();
            CollectInto(go, recurse, includeInactive, type ?? typeof(T), found);
            return found.ToArray();
        }

        static void CollectInto<T>(GameObject go, bool recurse, bool includeInactive, Type type, List<T> found)
        {
            if (recurse && !includeInactive && !ActiveChain(go))
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    found.Add((T)(object)c);
                }
            }
            if (recurse)
            {
                foreach (Transform child in go.m_Transform.m_Children)
                {
                    CollectInto(child.gameObject, true, includeInactive, type, found);
                }
            }
        }

        internal static T[] CollectParents<T>(GameObject go, bool includeInactive)
        {
            List<T> found = new List<T>();
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                if (includeInactive || ActiveChain(t.gameObject))
                {
                    CollectInto(t.gameObject, false, true, typeof(T), found);
                }
            }
            return found.ToArray();
        }

        internal static List<Object> FindLive(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        found.Add(go);
                        if (firstOnly)
                        {
                            return found;
                        }
                    }
                }
            }
            foreach (Component c in s_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy)
                {
                    found.Add(c);
                    if (firstOnly)
                    {
                        return found;
                    }
                }
            }
            return found;
        }

        internal static GameObject FindByNameOrPath(string name, bool includeInactive)
        {
            bool anchored = name.StartsWith("/");
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            List<GameObject> candidates = new List<GameObject>();
            if (anchored)
            {
                foreach (SceneData s in SceneManager.AllScenes())
                {
                    candidates.AddRange(s.roots);
                }
            }
            else
            {
                candidates = AllGameObjects();
            }
            foreach (GameObject go in candidates)
            {
                if (go.name != parts[0])
                {
                    continue;
                }
                Transform t = parts.Length > 1 ? go.m_Transform.Find(parts[1]) : go.m_Transform;
                if (t != null && (includeInactive || t.gameObject.activeInHierarchy))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        internal static int RootIndex(GameObject go)
        {
            return go.m_Scene == null ? 0 : go.m_Scene.roots.IndexOf(go);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (go.m_Scene != null && go.m_Scene.roots.Remove(go))
            {
                go.m_Scene.roots.Insert(Mathf.Clamp(index, 0, go.m_Scene.roots.Count), go);
            }
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (p == t.m_Parent)
            {
                return;
            }
            for (Transform a = p; a != null; a = a.m_Parent)
            {
                if (a == t)
                {
                    Debug.LogError("SetParent: " + t.name + " cannot become a child of itself or of its own child.");
                    return;
                }
            }
            GameObject go = t.gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = t.position;
            Quaternion wr = t.rotation;
            Vector3 ws = t.lossyScale;
            SceneData scene = t.root.gameObject.m_Scene;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
            }
            else if (go.m_Scene != null)
            {
                go.m_Scene.roots.Remove(go);
            }
            t.m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(t);
                go.m_Scene = null;
            }
            else if (go.m_Live)
            {
                go.m_Scene = scene ?? SceneManager.s_Active;
                go.m_Scene.roots.Add(go);
            }
            if (worldPositionStays)
            {
                t.position = wp;
                t.rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                t.m_LocalScale = new Vector3(ps.x == 0f ? 0f : ws.x / ps.x, ps.y == 0f ? 0f : ws.y / ps.y, ps.z == 0f ? 0f : ws.z / ps.z);
            }
            bool isActive = go.activeInHierarchy;
            if (wasActive != isActive)
            {
                if (isActive)
                {
                    Activate(go);
                }
                else
                {
                    Deactivate(go);
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go == null || !go.m_Live)
            {
                return;
            }
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Scene.roots.Remove(go);
            go.m_Scene = SceneManager.s_DontDestroy;
            go.m_Scene.roots.Add(go);
        }

        // ---------- lifecycle ----------

        static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_Messages.TryGetValue(type, out cache))
            {
                cache = new Dictionary<string, MethodInfo>();
                s_Messages[type] = cache;
            }
            MethodInfo m;
            if (!cache.TryGetValue(name, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition)
                        {
                            m = mi;
                            break;
                        }
                    }
                }
                cache[name] = m;
            }
            return m;
        }

        // Calls a parameterless message method if the object's class chain declares one; exceptions are logged.
        internal static object Call(object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        static bool IsEnabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b.m_Enabled;
        }

        static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            if (!c.m_Destroyed && !c.m_EnableCalled && IsEnabled(c) && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.m_Destroyed)
                {
                    Wake(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && child.m_Parent == go.m_Transform)
                {
                    Activate(child.gameObject);
                }
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Sleep(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        static void Sleep(Component c)
        {
            if (c is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)c, null);
            }
            if (c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value)
            {
                return;
            }
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            bool now = go.activeInHierarchy;
            if (was != now)
            {
                if (now)
                {
                    Activate(go);
                }
                else
                {
                    Deactivate(go);
                }
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value)
            {
                return;
            }
            b.m_Enabled = value;
            if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (value)
            {
                Wake(b);
            }
            else if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        // ---------- destroy ----------

        internal static void QueueDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                if (c.m_GameObject.m_Live)
                {
                    Sleep(c);
                    if (c.m_Awoken)
                    {
                        Call(c, "OnDestroy");
                    }
                }
                c.m_GameObject.m_Components.Remove(c);
                Forget(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            Gather(go, all);
            if (go.m_Live)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Awoken && !c.m_Destroyed)
                        {
                            Call(c, "OnDestroy");
                        }
                    }
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
            }
            else if (go.m_Scene != null)
            {
                go.m_Scene.roots.Remove(go);
            }
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    Forget(c);
                }
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)c, null);
            }
        }

        static void RunDestroyQueue()
        {
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                KeyValuePair<Object, float> e = s_DestroyQueue[i];
                if (e.Value <= Time.time)
                {
                    s_DestroyQueue.RemoveAt(i--);
                    DestroyNow(e.Key);
                }
            }
        }

        // ---------- messages ----------

        internal static bool SendMessage(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = go.activeInHierarchy && Deliver(go, methodName, value, hasValue);
            if (!any && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
            return any;
        }

        static bool Deliver(GameObject go, string methodName, object value, bool hasValue)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = FindReceiver(c.GetType(), methodName, value, hasValue);
                if (m == null)
                {
                    continue;
                }
                any = true;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    args = new[] { value is string && pt != typeof(string) && pt != typeof(object) ? Values.FromString((string)value, pt) : value };
                }
                try
                {
                    m.Invoke(c, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            return any;
        }

        static MethodInfo FindReceiver(Type type, string name, object value, bool hasValue)
        {
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && none == null)
                    {
                        none = m;
                    }
                    else if (ps.Length == 1 && hasValue)
                    {
                        Type pt = ps[0].ParameterType;
                        if (value == null ? !pt.IsValueType : (pt.IsInstanceOfType(value) || value is string))
                        {
                            return m;
                        }
                    }
                }
            }
            return none;
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.m_GameObject.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Add(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName)
        {
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 0)
                    {
                        IEnumerator e;
                        try
                        {
                            e = (IEnumerator)m.Invoke(owner, null);
                        }
                        catch (TargetInvocationException ex)
                        {
                            Debug.LogException(ex.InnerException ?? ex);
                            return null;
                        }
                        return StartCoroutine(owner, e);
                    }
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine co)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == (object)owner && !c.m_Done && (co == null || c == (object)co))
                {
                    c.m_Done = true;
                }
            }
        }

        // Runs a coroutine until its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                co.m_WaitFrame = Time.frameCount;
                co.m_WaitObject = null;
                if (y is IEnumerator)
                {
                    co.m_Stack.Add((IEnumerator)y);
                    continue;
                }
                if (y is WaitForSeconds)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                }
                else if (y is WaitForFixedUpdate)
                {
                    co.m_Wait = Coroutine.Wait.FixedUpdate;
                }
                else if (y == null || y is YieldInstruction && !(y is Coroutine) && !(y is AsyncOperation))
                {
                    co.m_Wait = Coroutine.Wait.NextFrame;
                }
                else
                {
                    co.m_Wait = Coroutine.Wait.Object;
                    co.m_WaitObject = y;
                }
                return;
            }
        }

        // Coroutine, AsyncOperation, or anything with keepWaiting/isDone (a WWW, a web request operation).
        static bool Ready(object o)
        {
            if (o is Coroutine)
            {
                return ((Coroutine)o).m_Done;
            }
            if (o is AsyncOperation)
            {
                return ((AsyncOperation)o).isDone;
            }
            PropertyInfo p = o.GetType().GetProperty("keepWaiting");
            if (p != null && p.PropertyType == typeof(bool))
            {
                return !(bool)p.GetValue(o, null);
            }
            p = o.GetType().GetProperty("isDone");
            if (p != null && p.PropertyType == typeof(bool))
            {
                return (bool)p.GetValue(o, null);
            }
            return true;
        }

        static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    continue;
                }
                bool go;
                if (phase == Coroutine.Wait.NextFrame)
                {
                    switch (co.m_Wait)
                    {
                        case Coroutine.Wait.NextFrame:
                            go = co.m_WaitFrame < Time.frameCount;
                            break;
                        case Coroutine.Wait.Seconds:
                            go = co.m_WaitFrame < Time.frameCount && Time.time >= co.m_WaitUntil;
                            break;
                        case Coroutine.Wait.Object:
                            go = co.m_WaitFrame < Time.frameCount && Ready(co.m_WaitObject);
                            break;
                        default:
                            go = false;
                            break;
                    }
                }
                else
                {
                    go = co.m_Wait == phase;
                }
                if (go)
                {
                    Step(co);
                }
            }
            if (phase == Coroutine.Wait.NextFrame)
            {
                // A coroutine whose awaited coroutine ended in this pass resumes in the same frame.
                bool resumed = true;
                for (int pass = 0; resumed && pass < 8; pass++)
                {
                    resumed = false;
                    foreach (Coroutine co in s_Coroutines.ToArray())
                    {
                        Coroutine awaited = co.m_WaitObject as Coroutine;
                        if (!co.m_Done && co.m_Wait == Coroutine.Wait.Object && awaited != null && awaited.m_Done && co.m_WaitFrame < Time.frameCount)
                        {
                            resumed = true;
                            Step(co);
                        }
                    }
                }
            }
        }

        // ---------- pending work (asset requests, scene loads) ----------

        // The step runs once at the end of every frame until it returns true.
        internal static void AddPending(Func<bool> step)
        {
            s_Pending.Add(step);
        }

        static void RunPending()
        {
            foreach (Func<bool> step in s_Pending.ToArray())
            {
                bool done;
                try
                {
                    done = step();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    s_Pending.Remove(step);
                }
            }
        }

        // ---------- the frame ----------

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Component c in s_Components.ToArray())
                {
                    if (c.m_Started || !c.m_EnableCalled || c.m_Destroyed)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    any = true;
                    IEnumerator e = Call(c, "Start") as IEnumerator;
                    if (e != null && c is MonoBehaviour)
                    {
                        StartCoroutine((MonoBehaviour)c, e);
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        static void RunMessage(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Started && c.m_EnableCalled && !c.m_Destroyed)
                {
                    Call(c, message);
                }
            }
        }

        // OnMouseDown, sent before Update on the frame the left button goes down, to the object whose enabled
        // BoxCollider (on an active object) the main camera's ray through the mouse meets first.
        static void RunMouseDown()
        {
            // This stub sends only OnMouseDown, unlike Unity, which also sends OnMouseUp,
            // OnMouseUpAsButton, OnMouseDrag, OnMouseEnter, OnMouseOver and OnMouseExit.
            Camera cam = Camera.main;
            if (cam == null || !Input.GetMouseButtonDown(0))
            {
                return;
            }
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue))
            {
                SendMessage(hit.collider.gameObject, "OnMouseDown", null, false, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Rendering draws nothing, but its script messages run as in Unity: each enabled camera in depth
        // order, then OnPostRender and OnRenderImage on the scripts of that camera's object; then OnGUI on every script.
        static void RunRender()
        {
            // This stub sends no OnPreCull, OnPreRender, OnWillRenderObject or OnRenderObject
            // during this pass, unlike Unity, which sends them while rendering a camera.
            List<Camera> cameras = new List<Camera>();
            foreach (Component c in s_Components.ToArray())
            {
                Camera cam = c as Camera;
                if (cam != null && !cam.m_Destroyed && cam.isActiveAndEnabled)
                {
                    cameras.Add(cam);
                }
            }
            List<Camera> order = new List<Camera>(cameras);
            cameras.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : order.IndexOf(a).CompareTo(order.IndexOf(b)));
            foreach (Camera cam in cameras)
            {
                foreach (Component c in cam.gameObject.m_Components.ToArray())
                {
                    if (c is MonoBehaviour && c.m_Started && c.m_EnableCalled && !c.m_Destroyed)
                    {
                        Call(c, "OnPostRender");
                    }
                }
                // Then OnRenderImage(source, destination) on the enabled scripts that have it: the camera's
                // frame in, its target texture (null: the screen) out.
                foreach (Component c in cam.gameObject.m_Components.ToArray())
                {
                    MethodInfo m = c is MonoBehaviour && c.m_Started && c.m_EnableCalled && !c.m_Destroyed
                        ? c.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null) : null;
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(c, new object[] { new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24), cam.targetTexture });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
            // This stub calls OnGUI once per frame, unlike Unity, which can call it several times
            // a frame, once for each GUI event such as layout and repaint.
            RunMessage("OnGUI");
        }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            if (!s_FirstSceneRaised)
            {
                s_FirstSceneRaised = true;
                SceneManager.RaiseLoaded(SceneManager.s_Active, LoadSceneMode.Single);
            }
            RunStarts();
            while (Time.TakeFixedStep())
            {
                RunMessage("FixedUpdate");
                RunCoroutines(Coroutine.Wait.FixedUpdate);
            }
            Time.s_InFixedStep = false;
            RunMouseDown();
            RunMessage("Update");
            RunCoroutines(Coroutine.Wait.NextFrame);
            RunMessage("LateUpdate");
            RunRender();
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            RunDestroyQueue();
            RunPending();
            Input.EndFrame();
        }
    }
}
