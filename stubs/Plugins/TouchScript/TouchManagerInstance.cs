// Stand-in for the TouchScript plug-in's TouchManagerInstance: reads pointers each frame and hands them to gestures.
using System;
using System.Collections.Generic;
using TouchScript.Devices.Display;
using TouchScript.Gestures;
using TouchScript.Hit;
using TouchScript.InputSources;
using TouchScript.Layers;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.Core
{
    /// <summary>
    /// Lives on a "TouchScript" object kept by DontDestroyOnLoad. Each Update its StandardInput reads
    /// UnityEngine.Input; the pointers that appeared, moved, were pressed, released, removed or
    /// cancelled that frame are raised in that order, and pressed pointers go to the gestures on
    /// the object their hit target belongs to (and its parents).
    /// </summary>
    public sealed class TouchManagerInstance : MonoBehaviour, ITouchManager
    {
        private static TouchManagerInstance instance;

        public static TouchManagerInstance Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("TouchScript");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TouchManagerInstance>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Only these six pointer events are raised here; TouchScript's TouchManager also raises
        /// FrameStarted and FrameFinished around each frame, which this stub does not declare.
        /// </summary>
        public event EventHandler<PointerEventArgs> PointersAdded;
        public event EventHandler<PointerEventArgs> PointersUpdated;
        public event EventHandler<PointerEventArgs> PointersPressed;
        public event EventHandler<PointerEventArgs> PointersReleased;
        public event EventHandler<PointerEventArgs> PointersRemoved;
        public event EventHandler<PointerEventArgs> PointersCancelled;

        private IDisplayDevice displayDevice;
        private float dotsPerCentimeter;
        private readonly List<TouchLayer> layers = new List<TouchLayer>();
        private readonly List<IInputSource> inputs = new List<IInputSource>();
        private readonly List<Pointer> pointers = new List<Pointer>();
        private readonly Dictionary<int, Pointer> idToPointer = new Dictionary<int, Pointer>();
        private readonly Dictionary<int, List<Gesture>> pointerGestures = new Dictionary<int, List<Gesture>>();
        private int nextPointerId;

        private readonly List<Pointer> frameAdded = new List<Pointer>();
        private readonly List<Pointer> frameUpdated = new List<Pointer>();
        private readonly List<Pointer> framePressed = new List<Pointer>();
        private readonly List<Pointer> frameReleased = new List<Pointer>();
        private readonly List<Pointer> frameRemoved = new List<Pointer>();
        private readonly List<Pointer> frameCancelled = new List<Pointer>();

        public float DotsPerCentimeter
        {
            get { return dotsPerCentimeter; }
        }

        /// <summary>
        /// Re-reads the display DPI (Screen.dpi) and tells the inputs the screen changed.
        /// </summary>
        public void UpdateResolution()
        {
            displayDevice.UpdateDPI();
            dotsPerCentimeter = displayDevice.DPI / 2.54f;
            for (int i = 0; i < inputs.Count; i++)
            {
                inputs[i].UpdateResolution();
            }
        }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this);
                return;
            }
            instance = this;
            displayDevice = new GenericDisplayDevice();
            // One StandardLayer and one StandardInput are always added here, whereas TouchScript
            // creates its default layer and standard input only when the scene has none
            // configured.
            layers.Add(gameObject.AddComponent<StandardLayer>());
            inputs.Add(gameObject.AddComponent<StandardInput>());
            UpdateResolution();
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            for (int i = 0; i < inputs.Count; i++)
            {
                inputs[i].UpdateInput();
            }

            if (frameAdded.Count > 0)
            {
                pointers.AddRange(frameAdded);
                raise(PointersAdded, frameAdded);
            }
            if (frameUpdated.Count > 0)
            {
                sendToGestures(frameUpdated, 1);
                raise(PointersUpdated, frameUpdated);
            }
            if (framePressed.Count > 0)
            {
                assignGestures(framePressed);
                raise(PointersPressed, framePressed);
            }
            if (frameReleased.Count > 0)
            {
                sendToGestures(frameReleased, 2);
                raise(PointersReleased, frameReleased);
            }
            if (frameRemoved.Count > 0)
            {
                forget(frameRemoved);
                raise(PointersRemoved, frameRemoved);
            }
            if (frameCancelled.Count > 0)
            {
                sendToGestures(frameCancelled, 3);
                forget(frameCancelled);
                raise(PointersCancelled, frameCancelled);
            }

            frameAdded.Clear();
            frameUpdated.Clear();
            framePressed.Clear();
            frameReleased.Clear();
            frameRemoved.Clear();
            frameCancelled.Clear();
        }

        internal HitData INTERNAL_GetHitData(Pointer pointer)
        {
            for (int i = 0; i < layers.Count; i++)
            {
                HitData hit;
                if (layers[i] != null && layers[i].Hit(pointer, out hit) == HitResult.Hit)
                {
                    return hit;
                }
            }
            return default(HitData);
        }

        internal void INTERNAL_AddPointer(Pointer pointer)
        {
            pointer.INTERNAL_Init(nextPointerId++);
            idToPointer[pointer.Id] = pointer;
            frameAdded.Add(pointer);
        }

        internal void INTERNAL_UpdatePointer(int id)
        {
            Pointer pointer;
            if (idToPointer.TryGetValue(id, out pointer) && !frameUpdated.Contains(pointer))
            {
                frameUpdated.Add(pointer);
            }
        }

        internal void INTERNAL_PressPointer(int id)
        {
            Pointer pointer;
            if (idToPointer.TryGetValue(id, out pointer))
            {
                pointer.Buttons = Pointer.PointerButtonState.FirstButtonPressed | Pointer.PointerButtonState.FirstButtonDown;
                framePressed.Add(pointer);
            }
        }

        internal void INTERNAL_ReleasePointer(int id)
        {
            Pointer pointer;
            if (idToPointer.TryGetValue(id, out pointer))
            {
                pointer.Buttons = Pointer.PointerButtonState.FirstButtonUp;
                frameReleased.Add(pointer);
            }
        }

        internal void INTERNAL_RemovePointer(int id)
        {
            Pointer pointer;
            if (idToPointer.TryGetValue(id, out pointer))
            {
                frameRemoved.Add(pointer);
            }
        }

        internal void INTERNAL_CancelPointer(int id)
        {
            Pointer pointer;
            if (idToPointer.TryGetValue(id, out pointer))
            {
                pointer.Buttons = Pointer.PointerButtonState.Nothing;
                frameCancelled.Add(pointer);
            }
        }

        /// <summary>
        /// A pressed pointer goes to every enabled gesture on its hit target and the target's parents.
        /// </summary>
        private void assignGestures(List<Pointer> pressed)
        {
            Dictionary<Gesture, List<Pointer>> byGesture = new Dictionary<Gesture, List<Pointer>>();
            List<Gesture> order = new List<Gesture>();
            for (int i = 0; i < pressed.Count; i++)
            {
                Pointer pointer = pressed[i];
                Transform target = pointer.GetOverData(true).Target;
                List<Gesture> taken = new List<Gesture>();
                for (Transform t = target; t != null; t = t.parent)
                {
                    Gesture[] gestures = t.GetComponents<Gesture>();
                    for (int j = 0; j < gestures.Length; j++)
                    {
                        Gesture gesture = gestures[j];
                        // Every enabled, active gesture up the hierarchy takes the pointer in this
                        // stub; TouchScript's gesture manager also asks each gesture, and its
                        // delegate, whether it should receive the pointer.
                        if (!gesture.enabled || !gesture.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        taken.Add(gesture);
                        List<Pointer> list;
                        if (!byGesture.TryGetValue(gesture, out list))
                        {
                            list = new List<Pointer>();
                            byGesture.Add(gesture, list);
                            order.Add(gesture);
                        }
                        list.Add(pointer);
                    }
                }
                pointerGestures[pointer.Id] = taken;
            }
            for (int i = 0; i < order.Count; i++)
            {
                if (order[i] != null)
                {
                    order[i].INTERNAL_PointersPressed(byGesture[order[i]]);
                }
            }
        }

        /// <summary>
        /// kind: 1 updated, 2 released, 3 cancelled.
        /// </summary>
        private void sendToGestures(List<Pointer> list, int kind)
        {
            Dictionary<Gesture, List<Pointer>> byGesture = new Dictionary<Gesture, List<Pointer>>();
            List<Gesture> order = new List<Gesture>();
            for (int i = 0; i < list.Count; i++)
            {
                List<Gesture> gestures;
                if (!pointerGestures.TryGetValue(list[i].Id, out gestures))
                {
                    continue;
                }
                for (int j = 0; j < gestures.Count; j++)
                {
                    List<Pointer> forGesture;
                    if (!byGesture.TryGetValue(gestures[j], out forGesture))
                    {
                        forGesture = new List<Pointer>();
                        byGesture.Add(gestures[j], forGesture);
                        order.Add(gestures[j]);
                    }
                    forGesture.Add(list[i]);
                }
                if (kind != 1)
                {
                    pointerGestures.Remove(list[i].Id);
                }
            }
            for (int i = 0; i < order.Count; i++)
            {
                Gesture gesture = order[i];
                if (gesture == null)
                {
                    continue;
                }
                if (kind == 1)
                {
                    gesture.INTERNAL_PointersUpdated(byGesture[gesture]);
                }
                else if (kind == 2)
                {
                    gesture.INTERNAL_PointersReleased(byGesture[gesture]);
                }
                else
                {
                    gesture.INTERNAL_PointersCancelled(byGesture[gesture]);
                }
            }
        }

        private void forget(List<Pointer> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                pointers.Remove(list[i]);
                idToPointer.Remove(list[i].Id);
                pointerGestures.Remove(list[i].Id);
                ((INTERNAL_IInputSource)list[i].InputSource).INTERNAL_DiscardPointer(list[i]);
            }
        }

        private void raise(EventHandler<PointerEventArgs> handler, List<Pointer> list)
        {
            if (handler != null)
            {
                handler(this, new PointerEventArgs(new List<Pointer>(list)));
            }
        }
    }
}
