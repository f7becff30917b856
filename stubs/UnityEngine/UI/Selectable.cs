// Stand-in for UnityEngine.UI.Selectable, ColorBlock, SpriteState and Navigation (part of the engine stand-in, see README).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_SelectedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock c = new ColorBlock();
                c.m_NormalColor = new Color32(255, 255, 255, 255);
                c.m_HighlightedColor = new Color32(245, 245, 245, 255);
                c.m_PressedColor = new Color32(200, 200, 200, 255);
                c.m_SelectedColor = new Color32(245, 245, 245, 255);
                c.m_DisabledColor = new Color32(200, 200, 200, 128);
                c.m_ColorMultiplier = 1f;
                c.m_FadeDuration = 0.1f;
                return c;
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_HighlightedSprite;
        [SerializeField] private Sprite m_PressedSprite;
        [SerializeField] private Sprite m_SelectedSprite;
        [SerializeField] private Sprite m_DisabledSprite;

        public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
        public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
        public Sprite selectedSprite { get { return m_SelectedSprite; } set { m_SelectedSprite = value; } }
        public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
    }

    [Serializable]
    public struct Navigation
    {
        /// <summary>
        /// Only None and Automatic are defined, and Navigation holds nothing else. Unity's
        /// Navigation.Mode also has Horizontal, Vertical and Explicit, and Unity's Navigation also
        /// keeps wrap-around and explicit up, down, left and right selectables.
        /// </summary>
        [Flags]
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        [SerializeField] private Mode m_Mode;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation n = new Navigation();
                n.m_Mode = Mode.Automatic;
                return n;
            }
        }
    }

    // Tracks pointer-inside, pointer-down and selection, and shows the resulting state on
    // targetGraphic (colour tint or sprite swap).
    // interactable is also false under a CanvasGroup that is not interactable.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Unity's Transition also has None and Animation. With only these two values, no animator
        /// triggers are set on state changes the way Unity's Animation transition sets them.
        /// </summary>
        public enum Transition
        {
            ColorTint = 1,
            SpriteSwap = 2
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        [NonSerialized] private bool m_PointerInside;
        [NonSerialized] private bool m_PointerDown;
        [NonSerialized] private bool m_HasSelection;

        protected Selectable()
        {
        }

        /// <summary>
        /// Here navigation only decides whether a left press selects the object. Unity's Selectable
        /// also implements IMoveHandler and moves the selection to a neighbour on move events,
        /// which this stub cannot do.
        /// </summary>
        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            // Unity's setters for colors and targetGraphic re-apply the state only when the value
            // differs. Here each assignment runs the transition again.
            set
            {
                m_Colors = value;
                OnSetProperty();
            }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set
            {
                m_TargetGraphic = value;
                OnSetProperty();
            }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                OnSetProperty();
            }
        }

        /// <summary>
        /// The CanvasGroup check is made on every call. Unity's Selectable caches it and re-applies
        /// the visual state when a CanvasGroup above changes. Nothing here does that, so the shown
        /// state can lag until another transition runs.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(transform, false);
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (m_PointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (m_HasSelection)
                {
                    return SelectionState.Selected;
                }
                if (m_PointerInside)
                {
                    return SelectionState.Highlighted;
                }
                return SelectionState.Normal;
            }
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                m_HasSelection = true;
            }
            m_PointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            m_PointerInside = false;
            m_PointerDown = false;
            m_HasSelection = false;
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
            {
                m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
            }
            else if (m_Transition == Transition.SpriteSwap && image != null)
            {
                image.overrideSprite = null;
            }
            base.OnDisable();
        }

        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, false);
        }

        private void Evaluate()
        {
            if (IsActive() && IsInteractable())
            {
                DoStateTransition(currentSelectionState, false);
            }
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            Color tint;
            Sprite swap;
            switch (state)
            {
                case SelectionState.Highlighted:
                    tint = m_Colors.highlightedColor;
                    swap = m_SpriteState.highlightedSprite;
                    break;
                case SelectionState.Pressed:
                    tint = m_Colors.pressedColor;
                    swap = m_SpriteState.pressedSprite;
                    break;
                case SelectionState.Selected:
                    tint = m_Colors.selectedColor;
                    swap = m_SpriteState.selectedSprite;
                    break;
                case SelectionState.Disabled:
                    tint = m_Colors.disabledColor;
                    swap = m_SpriteState.disabledSprite;
                    break;
                default:
                    tint = m_Colors.normalColor;
                    swap = null;
                    break;
            }
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
            {
                m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
            }
            else if (m_Transition == Transition.SpriteSwap && image != null)
            {
                image.overrideSprite = swap;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            m_PointerDown = true;
            Evaluate();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_PointerDown = false;
            Evaluate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_PointerInside = true;
            Evaluate();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_PointerInside = false;
            Evaluate();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            Evaluate();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            Evaluate();
        }
    }
}
