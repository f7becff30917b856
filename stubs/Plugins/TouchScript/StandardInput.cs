// Stand-in for the TouchScript plug-in's StandardInput: turns UnityEngine.Input touches and the left mouse button into pointers.
using System.Collections.Generic;
using TouchScript.Core;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.InputSources
{
    /// <summary>
    /// Called by TouchManagerInstance once a frame. Each finger of Input.touches is a Touch pointer
    /// from its Began to its Ended (or Canceled) phase; the left mouse button, pressed while no
    /// finger is down, is a Mouse pointer until it is let go.
    /// </summary>
    public sealed class StandardInput : MonoBehaviour, IInputSource
    {
        private readonly Dictionary<int, Pointer> fingers = new Dictionary<int, Pointer>();
        private Pointer mouse;

        public ICoordinatesRemapper CoordinatesRemapper { get; set; }

        public bool UpdateInput()
        {
            TouchManagerInstance manager = TouchManagerInstance.Instance;
            HashSet<int> seen = new HashSet<int>();
            int count = Input.touchCount;
            for (int i = 0; i < count; i++)
            {
                Touch touch = Input.GetTouch(i);
                seen.Add(touch.fingerId);
                Vector2 pos = remap(touch.position);
                Pointer pointer;
                fingers.TryGetValue(touch.fingerId, out pointer);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        if (pointer != null)
                        {
                            endFinger(touch.fingerId, pointer, pointer.Position);
                        }
                        beginFinger(touch.fingerId, pos);
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        if (pointer == null)
                        {
                            beginFinger(touch.fingerId, pos);
                        }
                        else if (pointer.Position != pos)
                        {
                            pointer.Position = pos;
                            manager.INTERNAL_UpdatePointer(pointer.Id);
                        }
                        break;
                    case TouchPhase.Ended:
                        if (pointer != null)
                        {
                            endFinger(touch.fingerId, pointer, pos);
                        }
                        break;
                    case TouchPhase.Canceled:
                        if (pointer != null)
                        {
                            fingers.Remove(touch.fingerId);
                            manager.INTERNAL_CancelPointer(pointer.Id);
                        }
                        break;
                }
            }

            // A finger that is no longer reported at all has been lifted.
            List<int> gone = new List<int>();
            foreach (KeyValuePair<int, Pointer> pair in fingers)
            {
                if (!seen.Contains(pair.Key))
                {
                    gone.Add(pair.Key);
                }
            }
            for (int i = 0; i < gone.Count; i++)
            {
                Pointer pointer = fingers[gone[i]];
                endFinger(gone[i], pointer, pointer.Position);
            }

            updateMouse(manager, count);
            return count > 0 || mouse != null;
        }

        public void UpdateResolution()
        {
            // Input positions are already screen pixels, so there is nothing to rescale here.
        }

        public bool CancelPointer(Pointer pointer, bool shouldReturn)
        {
            TouchManagerInstance manager = TouchManagerInstance.Instance;
            int fingerId = -1;
            bool found = false;
            foreach (KeyValuePair<int, Pointer> pair in fingers)
            {
                if (pair.Value == pointer)
                {
                    fingerId = pair.Key;
                    found = true;
                }
            }
            if (found)
            {
                fingers.Remove(fingerId);
                manager.INTERNAL_CancelPointer(pointer.Id);
                if (shouldReturn)
                {
                    // The finger comes back as a new pointer, with a new id and no flags.
                    // TouchScript marks a pointer that is returned this way with a flag.
                    beginFinger(fingerId, pointer.Position);
                }
                return true;
            }
            if (mouse != null && mouse == pointer)
            {
                manager.INTERNAL_CancelPointer(pointer.Id);
                mouse = null;
                if (shouldReturn)
                {
                    beginMouse(manager, pointer.Position);
                }
                return true;
            }
            return false;
        }

        public void INTERNAL_DiscardPointer(Pointer pointer)
        {
            // Pointers are not pooled here; a finished pointer is simply dropped.
        }

        private void beginFinger(int fingerId, Vector2 pos)
        {
            TouchManagerInstance manager = TouchManagerInstance.Instance;
            Pointer pointer = new Pointer(this, Pointer.PointerType.Touch);
            pointer.Position = pos;
            fingers[fingerId] = pointer;
            manager.INTERNAL_AddPointer(pointer);
            manager.INTERNAL_PressPointer(pointer.Id);
        }

        private void endFinger(int fingerId, Pointer pointer, Vector2 pos)
        {
            TouchManagerInstance manager = TouchManagerInstance.Instance;
            fingers.Remove(fingerId);
            if (pointer.Position != pos)
            {
                pointer.Position = pos;
                manager.INTERNAL_UpdatePointer(pointer.Id);
            }
            manager.INTERNAL_ReleasePointer(pointer.Id);
            manager.INTERNAL_RemovePointer(pointer.Id);
        }

        /// <summary>
        /// Only the left button makes a pointer here, and only while it is held after a press made
        /// with no finger down. TouchScript's mouse handling also tracks the right and middle
        /// buttons.
        /// </summary>
        private void updateMouse(TouchManagerInstance manager, int touchCount)
        {
            Vector3 raw = Input.mousePosition;
            Vector2 pos = remap(new Vector2(raw.x, raw.y));
            if (mouse == null)
            {
                if (touchCount == 0 && Input.GetMouseButtonDown(0))
                {
                    beginMouse(manager, pos);
                }
                return;
            }
            if (mouse.Position != pos)
            {
                mouse.Position = pos;
                manager.INTERNAL_UpdatePointer(mouse.Id);
            }
            if (!Input.GetMouseButton(0))
            {
                manager.INTERNAL_ReleasePointer(mouse.Id);
                manager.INTERNAL_RemovePointer(mouse.Id);
                mouse = null;
            }
        }

        private void beginMouse(TouchManagerInstance manager, Vector2 pos)
        {
            mouse = new Pointer(this, Pointer.PointerType.Mouse);
            mouse.Position = pos;
            manager.INTERNAL_AddPointer(mouse);
            manager.INTERNAL_PressPointer(mouse.Id);
        }

        private Vector2 remap(Vector2 pos)
        {
            return CoordinatesRemapper == null ? pos : CoordinatesRemapper.Remap(pos);
        }
    }
}
