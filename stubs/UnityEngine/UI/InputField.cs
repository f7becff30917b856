// Stand-in for UnityEngine.UI.InputField (part of the engine stand-in, see README).
using System;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // text keeps what is typed (through UIInput.TypeText, or set by code): newlines are dropped on a
    // single line, characters the content type does not accept are dropped, the length is cut to
    // characterLimit, and a change raises onValueChanged and shows the text in textComponent (the
    // placeholder shows while it is empty). onEndEdit is raised when typing ends.
    public class InputField : Selectable
    {
        /// <summary>
        /// Only six content types are defined here; Unity's enum also has Autocorrected, Name,
        /// EmailAddress and Custom, at the values 1, 5, 6 and 9.
        /// </summary>
        public enum ContentType
        {
            Standard,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Password = 7,
            Pin = 8
        }

        public enum LineType
        {
            SingleLine
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        protected InputField()
        {
        }

        /// <summary>
        /// Only textComponent, readOnly, onEndEdit and text are properties here; Unity's InputField
        /// also exposes contentType, lineType, characterLimit, placeholder and onValueChanged.
        /// </summary>
        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public bool readOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = Filter(value ?? string.Empty);
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                {
                    v = v.Substring(0, m_CharacterLimit);
                }
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        // Typing ends (the host's TypeText): raises onEndEdit with the text.
        internal void EndEdit()
        {
            m_OnEndEdit.Invoke(m_Text);
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                bool hidden = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                // Hidden text is masked with a fixed '*' per character; Unity masks with the
                // field's asteriskChar, which defaults to '*'.
                m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        private string Filter(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '\0' || ((c == '\n' || c == '\r') && m_LineType == LineType.SingleLine))
                {
                    continue;
                }
                if (Accepts(sb, c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private bool Accepts(StringBuilder sofar, char c)
        {
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || (c == '-' && sofar.Length == 0);
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || (c == '-' && sofar.Length == 0) || (c == '.' && sofar.ToString().IndexOf('.') < 0);
                case ContentType.Pin:
                    return char.IsDigit(c);
                case ContentType.Alphanumeric:
                    return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
                default:
                    return true;
            }
        }
    }
}
