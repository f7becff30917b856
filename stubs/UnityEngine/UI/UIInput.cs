// Host hooks of the UI part of the engine stand-in (see README): the host's pointers reach UI handlers here.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Does what Unity's input module does with pointers: finds the topmost UI graphic under a screen
    // point and sends enter/exit, down, up, click and drag events up the hierarchy through
    // ExecuteEvents. The mouse is pointer -1 (left button), touches use their finger id. Core's
    // StandInHost calls these; the EventSystem (when there is one) keeps the selection.
    internal static class UIInput
    {
        private const float DoubleClickTime = 0.3f;

        private static readonly Dictionary<int, PointerEventData> s_Pointers = new Dictionary<int, PointerEventData>();

        // For StandInHost.Boot: forgets pointers, event systems and raycasters of the previous run.
        internal static void Reset()
        {
            s_Pointers.Clear();
            EventSystem.s_EventSystems.Clear();
            BaseRaycaster.s_Raycasters.Clear();
        }

        internal static void PointerDown(int pointerId, Vector2 screenPos)
        {
            PointerEventData data = Update(pointerId, screenPos);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            // Enter and exit are sent before the press. Unity's standalone module handles a mouse
            // press before that frame's move, so there a press on a freshly reached object gets
            // pointer-down before pointer-enter; for touch it sends enter first, as here.
            HandleEnterExit(data, over);
            PressOn(data, over);
        }

        internal static void PointerMove(int pointerId, Vector2 screenPos)
        {
            PointerEventData data = Update(pointerId, screenPos);
            // Hover is only re-tested when the host reports a move. Unity's module raycasts the
            // mouse every frame, so UI that moves under a still pointer gets enter and exit events
            // there but not here.
            HandleEnterExit(data, data.pointerCurrentRaycast.gameObject);
            ProcessDrag(data);
        }

        internal static void PointerUp(int pointerId, Vector2 screenPos)
        {
            PointerEventData data = Update(pointerId, screenPos);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            ReleaseOn(data, over);
            if (pointerId >= 0)
            {
                // A lifted finger leaves everything it was over.
                HandleEnterExit(data, null);
                s_Pointers.Remove(pointerId);
            }
            else if (data.pointerEnter != over)
            {
                HandleEnterExit(data, null);
                HandleEnterExit(data, over);
            }
        }

        // A whole tap on target at its centre, whatever lies above it: enter, down, up, click, exit.
        internal static bool Press(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            Camera cam = EventCameraOf(target);
            RectTransform rt = target.transform as RectTransform;
            Vector3 world = rt != null ? rt.TransformPoint(rt.rect.center) : target.transform.position;
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = RectTransformUtility.WorldToScreenPoint(cam, world);
            RaycastResult hit = new RaycastResult();
            hit.gameObject = target;
            hit.module = RaycasterOf(target);
            data.pointerCurrentRaycast = hit;
            data.m_EnterCamera = cam;
            HandleEnterExit(data, target);
            PressOn(data, target);
            bool handled = data.pointerPress != null;
            ReleaseOn(data, target);
            HandleEnterExit(data, null);
            return handled;
        }

        // Types text into the InputField at or above target: sets its text (onValueChanged), then ends
        // the edit (onEndEdit).
        internal static bool TypeText(GameObject target, string text)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            InputField field = target.GetComponentInParent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable() || field.readOnly)
            {
                return false;
            }
            field.text = text;
            field.EndEdit();
            return true;
        }

        // UI graphics under the point and hits of other raycasters, topmost first.
        internal static void RaycastAll(PointerEventData eventData, List<RaycastResult> results)
        {
            RaycastGraphics(eventData.position, null, results);
            foreach (BaseRaycaster raycaster in BaseRaycaster.s_Raycasters.ToArray())
            {
                if (raycaster != null && raycaster.IsActive() && !(raycaster is GraphicRaycaster))
                {
                    raycaster.Raycast(eventData, results);
                }
            }
            results.Sort(Compare);
        }

        // Active raycast-target graphics whose rect holds the point (seen through their canvas's camera,
        // facing it), not refused by a Mask or CanvasGroup above them; only onlyCanvas's own graphics
        // when given. depth counts graphics in drawing order (hierarchy order) within the root canvas.
        internal static void RaycastGraphics(Vector2 screenPos, Canvas onlyCanvas, List<RaycastResult> results)
        {
            // Every active root canvas is searched whether or not it has a GraphicRaycaster,
            // nested canvases included. In Unity a canvas without its own GraphicRaycaster gets no
            // graphic hits, and that raycaster can also let 2D or 3D objects block hits, which is
            // skipped here.
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
            {
                if (canvas == null || !canvas.isActiveAndEnabled || !canvas.isRootCanvas)
                {
                    continue;
                }
                if (onlyCanvas != null && onlyCanvas.rootCanvas != canvas)
                {
                    continue;
                }
                canvas.UpdateRootRect();
                Camera cam = canvas.EventCamera();
                if (cam != null && !cam.pixelRect.Contains(screenPos))
                {
                    continue;
                }
                int depth = 0;
                CollectHits(canvas.transform, screenPos, cam, onlyCanvas, ref depth, results);
            }
        }

        private static void CollectHits(Transform t, Vector2 screenPos, Camera cam, Canvas onlyCanvas, ref int depth, List<RaycastResult> results)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                if (!g.isActiveAndEnabled)
                {
                    continue;
                }
                depth++;
                Canvas own = g.canvas;
                if (!g.raycastTarget || (onlyCanvas != null && own != onlyCanvas))
                {
                    continue;
                }
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPos, cam) || !g.Raycast(screenPos, cam))
                {
                    continue;
                }
                GraphicRaycaster raycaster = own != null ? own.GetComponent<GraphicRaycaster>() : null;
                Vector3 facing = g.transform.rotation * Vector3.forward;
                Vector3 viewDir = cam != null ? cam.transform.forward : Vector3.forward;
                if ((raycaster == null || raycaster.ignoreReversedGraphics) && Vector3.Dot(viewDir, facing) <= 0f)
                {
                    continue;
                }
                float distance = 0f;
                if (cam != null)
                {
                    distance = Vector3.Dot(viewDir, g.transform.position - cam.transform.position);
                    if (distance < 0f)
                    {
                        continue;
                    }
                }
                RaycastResult hit = new RaycastResult();
                hit.gameObject = g.gameObject;
                hit.module = raycaster;
                hit.distance = distance;
                hit.index = results.Count;
                hit.depth = depth;
                hit.sortingOrder = SortingOrder(own);
                results.Add(hit);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                CollectHits(t.GetChild(i), screenPos, cam, onlyCanvas, ref depth, results);
            }
        }

        // The sorting order a canvas draws with: its own when it is a root or overrides sorting,
        // otherwise the one of the canvas it sits in.
        private static int SortingOrder(Canvas canvas)
        {
            for (Canvas c = canvas; c != null; c = ParentCanvas(c))
            {
                if (c.overrideSorting || c.isRootCanvas)
                {
                    return c.sortingOrder;
                }
            }
            return 0;
        }

        private static Canvas ParentCanvas(Canvas c)
        {
            return c.transform.parent != null ? NearestCanvas(c.transform.parent.gameObject) : null;
        }

        private static Canvas NearestCanvas(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.isActiveAndEnabled)
                {
                    return c;
                }
            }
            return null;
        }

        // Overlay canvases first, then cameras by depth; within them higher sorting order, then later
        // in drawing order, then nearer.
        private static int Compare(RaycastResult a, RaycastResult b)
        {
            // Sorting layers play no part here. Unity's EventSystem comparer also orders by
            // sorting layer before sorting order, and by each raycaster's sort and render order
            // priority.
            float depthA = ViewDepth(a), depthB = ViewDepth(b);
            if (depthA != depthB)
            {
                return depthB.CompareTo(depthA);
            }
            if (a.sortingOrder != b.sortingOrder)
            {
                return b.sortingOrder.CompareTo(a.sortingOrder);
            }
            if (a.depth != b.depth)
            {
                return b.depth.CompareTo(a.depth);
            }
            if (a.distance != b.distance)
            {
                return a.distance.CompareTo(b.distance);
            }
            return a.index.CompareTo(b.index);
        }

        private static float ViewDepth(RaycastResult r)
        {
            Camera cam = r.module != null ? r.module.eventCamera : EventCameraOf(r.gameObject);
            return cam == null ? float.PositiveInfinity : cam.depth;
        }

        private static Camera EventCameraOf(GameObject go)
        {
            Canvas c = go != null ? NearestCanvas(go) : null;
            return c != null ? c.rootCanvas.EventCamera() : null;
        }

        private static GraphicRaycaster RaycasterOf(GameObject go)
        {
            Canvas c = NearestCanvas(go);
            return c != null ? c.GetComponent<GraphicRaycaster>() : null;
        }

        // Moves the pointer's data to screenPos and raycasts there.
        private static PointerEventData Update(int pointerId, Vector2 screenPos)
        {
            PointerEventData data;
            if (!s_Pointers.TryGetValue(pointerId, out data))
            {
                data = new PointerEventData(EventSystem.current);
                data.position = screenPos;
                s_Pointers[pointerId] = data;
            }
            data.delta = screenPos - data.position;
            data.position = screenPos;
            // Only the left button is modelled and no scroll delta is kept, so no scroll events
            // are ever sent. Unity's module also tracks the right and middle buttons and sends
            // scroll to the handler under the mouse.
            data.button = PointerEventData.InputButton.Left;
            List<RaycastResult> hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            RaycastResult first = hits.Count > 0 ? hits[0] : new RaycastResult();
            data.pointerCurrentRaycast = first;
            data.m_EnterCamera = EventCameraOf(first.gameObject);
            return data;
        }

        private static void PressOn(PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            data.m_PressCamera = data.m_EnterCamera;
            data.m_Pressed = true;

            EventSystem es = EventSystem.current;
            GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(over);
            if (es != null && selectable != es.currentSelectedGameObject)
            {
                es.SetSelectedGameObject(null, data);
            }

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }
            float time = Time.unscaledTime;
            if (pressed == data.lastPress && time - data.clickTime < DoubleClickTime)
            {
                data.clickCount++;
            }
            else
            {
                data.clickCount = 1;
            }
            data.pointerPress = pressed;
            data.clickTime = time;

            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
        }

        private static void ProcessDrag(PointerEventData data)
        {
            if (!data.m_Pressed || data.pointerDrag == null || data.delta == Vector2.zero)
            {
                return;
            }
            if (!data.dragging)
            {
                float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
                if (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
            }
            if (data.dragging)
            {
                // A drag cancels the press of anything but the dragged object.
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
        }

        private static void ReleaseOn(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            else if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.dragging = false;
            data.pointerDrag = null;
            data.m_Pressed = false;
        }

        private static void HandleEnterExit(PointerEventData data, GameObject newEnter)
        {
            if (newEnter == null || data.pointerEnter == null)
            {
                foreach (GameObject h in data.hovered.ToArray())
                {
                    ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                }
                data.hovered.Clear();
                if (newEnter == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }
            if (data.pointerEnter == newEnter)
            {
                return;
            }
            Transform common = CommonRoot(data.pointerEnter, newEnter);
            if (data.pointerEnter != null)
            {
                for (Transform t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = newEnter;
            for (Transform t = newEnter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }

        private static Transform CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            for (Transform ta = a.transform; ta != null; ta = ta.parent)
            {
                for (Transform tb = b.transform; tb != null; tb = tb.parent)
                {
                    if (ta == tb)
                    {
                        return ta;
                    }
                }
            }
            return null;
        }
    }
}
