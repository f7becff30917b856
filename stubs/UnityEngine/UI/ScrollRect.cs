// Stand-in for UnityEngine.UI.ScrollRect (part of the engine stand-in, see README).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Moves content.anchoredPosition inside the viewport: dragging follows the pointer (with rubber
    // banding when Elastic), then inertia and the elastic return run in LateUpdate. Normalized
    // positions compare the content's bounds with the viewport's, both in viewport space (content
    // smaller than the viewport counts as viewport-sized). onValueChanged is raised in LateUpdate when
    // the content moved or either rect changed.
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        /// <summary>
        /// Unlike Unity's ScrollRect, this one keeps no scrollbars or scroll sensitivity and
        /// implements no IScrollHandler, so the mouse wheel does not move the content. It is also
        /// not a layout group or canvas element as Unity's class is.
        /// </summary>
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_PointerStartLocalCursor;
        [NonSerialized] private Vector2 m_ContentStartPosition;
        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;

        [NonSerialized] private bool m_HasPrevData;
        [NonSerialized] private Vector2 m_PrevPosition;
        [NonSerialized] private Vector2 m_PrevViewMin, m_PrevViewMax, m_PrevContentMin, m_PrevContentMax;

        protected ScrollRect()
        {
        }

        /// <summary>
        /// Only content, horizontal and onValueChanged are properties here; Unity's class also
        /// exposes vertical, movementType, elasticity, inertia, decelerationRate,
        /// scrollSensitivity, viewport and velocity, so here the others are set only through the
        /// serialized fields.
        /// </summary>
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        // Viewport rect and content bounds, both in the viewport's local space.
        private void GetBounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            Rect view = viewRect.rect;
            viewMin = view.min;
            viewMax = view.max;
            if (m_Content == null)
            {
                contentMin = viewMin;
                contentMax = viewMax;
                return;
            }
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 corner in corners)
            {
                Vector2 p = viewRect.InverseTransformPoint(corner);
                contentMin = Vector2.Min(contentMin, p);
                contentMax = Vector2.Max(contentMax, p);
            }
            Vector2 pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = (viewMax[axis] - viewMin[axis]) - (contentMax[axis] - contentMin[axis]);
                if (excess > 0f)
                {
                    contentMin[axis] -= excess * pivot[axis];
                    contentMax[axis] += excess * (1f - pivot[axis]);
                }
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f))
            {
                return viewMin[axis] > contentMin[axis] ? 1f : 0f;
            }
            return (viewMin[axis] - contentMin[axis]) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            // Unity's class forces pending canvas updates before reading bounds here and in
            // LateUpdate; this stub reads the rects as they stand.
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            float wantedMin = viewMin[axis] - value * hidden;
            Vector2 position = m_Content.anchoredPosition;
            float moved = position[axis] + wantedMin - contentMin[axis];
            if (Mathf.Abs(position[axis] - moved) > 0.01f)
            {
                position[axis] = moved;
                m_Content.anchoredPosition = position;
                m_Velocity[axis] = 0f;
            }
        }

        // How far content moved by delta lies outside the viewport (0 when inside or Unrestricted).
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            for (int axis = 0; axis < 2; axis++)
            {
                if ((axis == 0 && !m_Horizontal) || (axis == 1 && !m_Vertical))
                {
                    continue;
                }
                float minOffset = viewMin[axis] - (contentMin[axis] + delta[axis]);
                float maxOffset = viewMax[axis] - (contentMax[axis] + delta[axis]);
                if (minOffset < -0.001f)
                {
                    offset[axis] = minOffset;
                }
                else if (maxOffset > 0.001f)
                {
                    offset[axis] = maxOffset;
                }
            }
            return offset;
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        private void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
            }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local))
            {
                return;
            }
            Vector2 position = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                Rect view = viewRect.rect;
                if (offset.x != 0f)
                {
                    position.x -= RubberDelta(offset.x, view.width);
                }
                if (offset.y != 0f)
                {
                    position.y -= RubberDelta(offset.y, view.height);
                }
            }
            SetContentAnchoredPosition(position);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_HasPrevData = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && dt > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, dt);
                        m_Velocity[axis] = Mathf.Abs(speed) < 1f ? 0f : speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f)
                        {
                            m_Velocity[axis] = 0f;
                        }
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && dt > 0f)
            {
                Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
            }
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            bool changed = m_Content.anchoredPosition != m_PrevPosition || viewMin != m_PrevViewMin || viewMax != m_PrevViewMax
                || contentMin != m_PrevContentMin || contentMax != m_PrevContentMax;
            if (m_HasPrevData && changed)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
            }
            m_HasPrevData = true;
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevViewMin = viewMin;
            m_PrevViewMax = viewMax;
            m_PrevContentMin = contentMin;
            m_PrevContentMax = contentMax;
        }
    }
}
