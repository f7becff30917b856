// Host entry points of the engine stand-in (not part of Unity's API): what Unity's player does for the
// scripts — start a run, step frames, feed input, reach objects. Used by the start program and the tests.
using System;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class StandInHost
    {
        // Resets objects, scenes (and their event handlers), time, input, screen, loaded assets and the quit flag;
        // unsaved PlayerPrefs are dropped (the file is read again). The boot scene gets build index 0;
        // sceneLoaded for it is raised in the first Frame, before Start.
        public static void Boot(string sceneName = "Main")
        {
            Engine.Reset(sceneName);
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            AssetBundle.Reset();
            UnityEngine.UI.UIInput.Reset();
        }

        // One frame: time advances; Start for new components; FixedUpdate; Update; coroutines;
        // LateUpdate; end-of-frame coroutines; the destroy queue; asset requests and scene loads; input clears.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Engine.Frame(deltaTime);
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame(deltaTime);
            }
        }

        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        public static void TouchDown(int id, Vector2 pos)
        {
            Input.TouchDown(id, pos);
            UIInput.PointerDown(id, pos);
        }

        public static void TouchMove(int id, Vector2 pos)
        {
            Input.TouchMove(id, pos);
            UIInput.PointerMove(id, pos);
        }

        public static void TouchUp(int id, Vector2 pos)
        {
            Input.TouchUp(id, pos);
            UIInput.PointerUp(id, pos);
        }

        public static void MouseDown(int button, Vector2 pos)
        {
            Input.SetMousePosition(pos);
            Input.Press(KeyCode.Mouse0 + button);
            if (button == 0)
            {
                UIInput.PointerDown(-1, pos);
            }
        }

        public static void MouseMove(Vector2 pos)
        {
            Input.SetMousePosition(pos);
            UIInput.PointerMove(-1, pos);
        }

        public static void MouseUp(int button, Vector2 pos)
        {
            Input.SetMousePosition(pos);
            Input.Release(KeyCode.Mouse0 + button);
            if (button == 0)
            {
                UIInput.PointerUp(-1, pos);
            }
        }

        public static void KeyDown(KeyCode key)
        {
            Input.Press(key);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Release(key);
        }

        // By name or path ("Root/Child"), inactive objects included, in the loaded scenes and DontDestroyOnLoad.
        public static GameObject FindObject(string nameOrPath)
        {
            return Engine.FindByNameOrPath(nameOrPath, true);
        }

        public static bool Press(string objectName)
        {
            GameObject go = FindObject(objectName);
            return go != null && UIInput.Press(go);
        }

        public static bool TypeText(string objectName, string text)
        {
            GameObject go = FindObject(objectName);
            return go != null && UIInput.TypeText(go, text);
        }

        // Like a message from the player's native side: arg null calls the method without an argument.
        // True when a receiver was found (the object must be active, as for GameObject.SendMessage).
        public static bool SendMessage(string objectName, string method, string arg)
        {
            GameObject go = FindObject(objectName);
            if (go == null)
            {
                Debug.LogError("StandInHost.SendMessage: no object " + objectName);
                return false;
            }
            return Engine.SendMessage(go, method, arg, arg != null, SendMessageOptions.RequireReceiver);
        }

        // Components by full or short type name; their Awake/OnEnable run once all are added, as in a scene.
        public static GameObject Create(string name, string[] componentTypeNames, string parentName)
        {
            Transform parent = null;
            if (parentName != null)
            {
                GameObject p = FindObject(parentName);
                if (p == null)
                {
                    Debug.LogError("StandInHost.Create: no parent " + parentName);
                    return null;
                }
                parent = p.transform;
            }
            Type[] types = new Type[componentTypeNames == null ? 0 : componentTypeNames.Length];
            bool rect = parent is RectTransform;
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = AssetLoader.FindType(componentTypeNames[i], typeof(Component));
                if (types[i] == null)
                {
                    Debug.LogError("StandInHost.Create: no component type " + componentTypeNames[i]);
                    return null;
                }
                foreach (RequireComponent r in types[i].GetCustomAttributes(typeof(RequireComponent), true))
                {
                    rect |= r.m_Type0 == typeof(RectTransform);
                }
            }
            GameObject go = new GameObject(name, rect, true);
            go.m_ActiveSelf = false;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Type t in types)
            {
                go.AddComponent(t);
            }
            go.SetActive(true);
            return go;
        }

        public static GameObject CreateFromPrefab(string resourcesPath, string name, string parentName)
        {
            GameObject prefab = Resources.Load<GameObject>(resourcesPath);
            if (prefab == null)
            {
                Debug.LogError("StandInHost.CreateFromPrefab: no prefab " + resourcesPath);
                return null;
            }
            Transform parent = null;
            if (parentName != null)
            {
                GameObject p = FindObject(parentName);
                if (p == null)
                {
                    Debug.LogError("StandInHost.CreateFromPrefab: no parent " + parentName);
                    return null;
                }
                parent = p.transform;
            }
            GameObject go = Object.Instantiate(prefab, parent);
            if (name != null)
            {
                go.name = name;
            }
            return go;
        }

        // componentTypeName null or "GameObject" sets the GameObject's own property (name, tag, layer...).
        // value: numbers, strings, bools, enums, "x,y[,z[,w]]", "@ObjectName" (the object or its component
        // of the field's type), "res:Path" (a Resources asset), JSON for [Serializable] values.
        public static bool SetField(string objectName, string componentTypeName, string fieldOrProperty, string value)
        {
            GameObject go = FindObject(objectName);
            if (go == null)
            {
                Debug.LogError("StandInHost.SetField: no object " + objectName);
                return false;
            }
            object target = go;
            if ((componentTypeName == null || componentTypeName == "GameObject") && fieldOrProperty == "active")
            {
                go.SetActive(value == "1" || bool.Parse(value));
                return true;
            }
            if (componentTypeName != null && componentTypeName != "GameObject")
            {
                target = null;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && (c.GetType().Name == componentTypeName || c.GetType().FullName == componentTypeName))
                    {
                        target = c;
                        break;
                    }
                }
                if (target == null)
                {
                    Type t = AssetLoader.FindType(componentTypeName, typeof(Component));
                    target = t == null ? null : go.GetComponent(t);
                }
                if (target == null)
                {
                    Debug.LogError("StandInHost.SetField: " + objectName + " has no " + componentTypeName);
                    return false;
                }
            }
            FieldInfo field = Serializer.FindField(target.GetType(), fieldOrProperty, false);
            PropertyInfo prop = field == null ? Serializer.FindProperty(target.GetType(), fieldOrProperty) : null;
            if (field == null && prop == null)
            {
                Debug.LogError("StandInHost.SetField: " + target.GetType().FullName + " has no " + fieldOrProperty);
                return false;
            }
            try
            {
                if (field != null)
                {
                    field.SetValue(target, value == null ? null : Values.FromString(value, field.FieldType));
                }
                else
                {
                    prop.SetValue(target, value == null ? null : Values.FromString(value, prop.PropertyType), null);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("StandInHost.SetField: " + fieldOrProperty + " = " + value + ": " + (e.InnerException ?? e).Message);
                return false;
            }
            return true;
        }
    }
}
