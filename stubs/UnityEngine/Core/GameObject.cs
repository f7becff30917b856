// Stand-in for UnityEngine's GameObject (part of the engine stand-in, see README).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Live;              // false for prefab assets and clones still being built
        internal SceneData m_Scene;        // the scene of a root object
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Engine.InitGameObject(this, false, true);
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.InitGameObject(this, Array.IndexOf(components, typeof(RectTransform)) >= 0, true);
            foreach (Type t in components)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool rect, bool live)
        {
            this.name = name;
            Engine.InitGameObject(this, rect, live);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_Live || !m_ActiveSelf)
                {
                    return false;
                }
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored as the tag here, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set { m_Tag = value; }
        }

        /// <summary>
        /// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            Engine.SetActive(this, value);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return Engine.Collect<T>(this, false, true);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = Engine.Collect<T>(this, true, includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Engine.Collect<T>(this, true, false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Engine.Collect<T>(this, true, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            T[] all = Engine.CollectParents<T>(this, false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return Engine.CollectParents<T>(this, includeInactive);
        }

        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.SendMessage(this, methodName, value, true, options);
        }

        // Active objects only; "A/B" is a path (a leading "/" anchors it at a root).
        public static GameObject Find(string name)
        {
            return Engine.FindByNameOrPath(name, false);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined just finds nothing here, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }
}
