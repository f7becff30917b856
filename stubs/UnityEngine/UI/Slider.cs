// Stand-in for UnityEngine.UI.Slider (part of the engine stand-in, see README).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // value is kept within minValue..maxValue (whole numbers when asked) and raises onValueChanged when
    // it changes. Pressing or dragging on the slider sets the value from the pointer's place along the
    // slider's own rect.
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        protected Slider()
        {
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(m_MinValue, m_MaxValue))
                {
                    return 0f;
                }
                return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
        }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        /// <summary>
        /// Unity's Slider also repositions its fill and handle rects when the value changes. This
        /// one only stores the value and raises the event.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = ClampValue(input);
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(v);
            }
        }

        private bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        /// <summary>
        /// This measures the pointer with no grab offset. Unity's Slider measures against the
        /// handle (or fill) container rect, and when a press lands on the handle it keeps the
        /// offset so the handle does not jump to the pointer.
        /// </summary>
        private void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, cam, out local))
            {
                return;
            }
            Rect r = rectTransform.rect;
            bool vertical = m_Direction == Direction.BottomToTop || m_Direction == Direction.TopToBottom;
            float size = vertical ? r.height : r.width;
            if (size <= 0f)
            {
                return;
            }
            float t = Mathf.Clamp01(vertical ? (local.y - r.yMin) / size : (local.x - r.xMin) / size);
            bool reversed = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
            normalizedValue = reversed ? 1f - t : t;
        }

        private RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
            {
                return;
            }
            base.OnPointerDown(eventData);
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
            {
                return;
            }
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
        }
    }
}
