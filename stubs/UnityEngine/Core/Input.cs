// Stand-in for UnityEngine's Input, Touch and KeyCode (part of the engine stand-in, see README).
// State is fed by StandInHost (touch, mouse and key calls between frames); "Down" and touch
// phases hold for the next frame and change after it. A press and release fed before one frame
// shows as pressed in that frame and released in the next. As the player simulates the mouse with
// touches, the first finger down is also the mouse: its position and mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>
    /// Only four of Unity's Touch properties exist here; others such as tapCount, deltaTime,
    /// pressure and radius are absent.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only five key codes are defined here, where Unity's KeyCode has many more; the ones present
    /// carry the same numbers as in Unity.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27,
        V = 118,
        X = 120,
        Z = 122,
        Mouse0 = 323
    }

    public static class Input
    {
        sealed class TouchState
        {
            public Touch Touch;
            public bool EndPending;
            public Vector2 EndPosition;
        }

        static readonly List<TouchState> s_Touches = new List<TouchState>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_UpPending = new HashSet<KeyCode>();
        static Vector3 s_MousePosition;
        static int s_MouseFinger = -1;

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static int touchCount
        {
            get { return s_Touches.Count; }
        }

        public static Touch[] touches
        {
            get { return s_Touches.ConvertAll(t => t.Touch).ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index].Touch;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        // ---------- fed by StandInHost ----------

        internal static void Reset()
        {
            s_Touches.Clear();
            s_Held.Clear();
            s_Down.Clear();
            s_UpPending.Clear();
            s_MousePosition = Vector3.zero;
            s_MouseFinger = -1;
        }

        internal static void Press(KeyCode key)
        {
            s_Held.Add(key);
            s_Down.Add(key);
            s_UpPending.Remove(key);
        }

        internal static void Release(KeyCode key)
        {
            if (s_Down.Contains(key))
            {
                s_UpPending.Add(key);
                return;
            }
            s_Held.Remove(key);
        }

        internal static void SetMousePosition(Vector2 pos)
        {
            s_MousePosition = new Vector3(pos.x, pos.y, 0f);
        }

        static TouchState Find(int id)
        {
            return s_Touches.Find(t => t.Touch.fingerId == id);
        }

        internal static void TouchDown(int id, Vector2 pos)
        {
            s_Touches.Remove(Find(id));
            TouchState s = new TouchState();
            s.Touch.fingerId = id;
            s.Touch.position = pos;
            s.Touch.phase = TouchPhase.Began;
            s_Touches.Add(s);
            if (s_MouseFinger < 0)
            {
                s_MouseFinger = id;
                SetMousePosition(pos);
                Press(KeyCode.Mouse0);
            }
        }

        internal static void TouchMove(int id, Vector2 pos)
        {
            TouchState s = Find(id);
            if (s == null || s.EndPending)
            {
                return;
            }
            s.Touch.deltaPosition += pos - s.Touch.position;
            s.Touch.position = pos;
            if (id == s_MouseFinger)
            {
                SetMousePosition(pos);
            }
            if (s.Touch.phase != TouchPhase.Began)
            {
                s.Touch.phase = TouchPhase.Moved;
            }
        }

        internal static void TouchUp(int id, Vector2 pos)
        {
            TouchState s = Find(id);
            if (s == null)
            {
                return;
            }
            if (id == s_MouseFinger)
            {
                s_MouseFinger = -1;
                SetMousePosition(pos);
                Release(KeyCode.Mouse0);
            }
            if (s.Touch.phase == TouchPhase.Began)
            {
                s.EndPending = true;
                s.EndPosition = pos;
                return;
            }
            s.Touch.deltaPosition += pos - s.Touch.position;
            s.Touch.position = pos;
            s.Touch.phase = TouchPhase.Ended;
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            foreach (KeyCode k in s_UpPending)
            {
                s_Held.Remove(k);
            }
            s_UpPending.Clear();
            s_Touches.RemoveAll(t => t.Touch.phase == TouchPhase.Ended || t.Touch.phase == TouchPhase.Canceled);
            foreach (TouchState s in s_Touches)
            {
                s.Touch.deltaPosition = Vector2.zero;
                if (s.EndPending)
                {
                    s.EndPending = false;
                    s.Touch.deltaPosition = s.EndPosition - s.Touch.position;
                    s.Touch.position = s.EndPosition;
                    s.Touch.phase = TouchPhase.Ended;
                }
                else
                {
                    s.Touch.phase = TouchPhase.Stationary;
                }
            }
        }
    }
}
