// Stand-in for UnityEngine's Input, Touch and KeyCode (part of the engine stand-in, see README).
// State is fed by StandInHost (touch, mouse and key calls between frames); "Down"/"Up" and touch
// phases hold for the next frame and change after it. A press and release fed before one frame
// shows as pressed in that frame and released in the next. As the player simulates the mouse with
// touches, the first finger down is also the mouse: its position and mouse button 0.
using System;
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

    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Quote = 39,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Semicolon = 59,
        Equals = 61,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260,
        Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
        F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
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
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_UpPending = new HashSet<KeyCode>();
        static Vector3 s_MousePosition;
        static int s_MouseFinger = -1;

        public static bool multiTouchEnabled { get; set; } = true;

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

        public static bool anyKey
        {
            get { return s_Held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_Down.Count > 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return GetKey(KeyFromName(name));
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(KeyFromName(name));
        }

        public static bool GetKeyUp(string name)
        {
            return GetKeyUp(KeyFromName(name));
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        // Unity's key names: "a", "1", "[1]", "up", "space", "left shift", "f1"...
        static KeyCode KeyFromName(string name)
        {
            string n = name.ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0]))
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1]))
            {
                return KeyCode.Keypad0 + (n[1] - '0');
            }
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
            }
            try
            {
                return (KeyCode)Enum.Parse(typeof(KeyCode), n.Replace(" ", ""), true);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException("Input Key named: " + name + " is unknown");
            }
        }

        // ---------- fed by StandInHost ----------

        internal static void Reset()
        {
            s_Touches.Clear();
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_UpPending.Clear();
            s_MousePosition = Vector3.zero;
            s_MouseFinger = -1;
            multiTouchEnabled = true;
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
            if (s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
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
            s.Touch.rawPosition = pos;
            s.Touch.tapCount = 1;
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
            s_Up.Clear();
            foreach (KeyCode k in s_UpPending)
            {
                s_Held.Remove(k);
                s_Up.Add(k);
            }
            s_UpPending.Clear();
            s_Touches.RemoveAll(t => t.Touch.phase == TouchPhase.Ended || t.Touch.phase == TouchPhase.Canceled);
            foreach (TouchState s in s_Touches)
            {
                s.Touch.deltaPosition = Vector2.zero;
                s.Touch.deltaTime = Time.deltaTime;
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
