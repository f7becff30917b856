// Stand-in for UnityEngine.UI.Text (part of the engine stand-in, see README).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    // Keeps the string and font settings. preferredWidth/Height are measured plainly: each glyph
    // advances half the font size (a full one for CJK and other wide characters), a line is the font
    // size times lineSpacing high, and lines wrap at the rect's width.
    public class Text : MaskableGraphic
    {
        private static readonly Regex s_RichTags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;

        protected Text()
        {
        }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value)
                {
                    return;
                }
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value)
                {
                    return;
                }
                m_FontSize = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }

        // The width of the longest line, unwrapped.
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in ShownText().Split('\n'))
                {
                    widest = Mathf.Max(widest, LineWidth(line));
                }
                return widest;
            }
        }

        // The height of all lines, wrapped at the rect's width.
        public virtual float preferredHeight
        {
            get
            {
                float wrapWidth = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in ShownText().Split('\n'))
                {
                    lines++;
                    if (wrapWidth <= 0f)
                    {
                        continue;
                    }
                    float x = 0f;
                    foreach (char c in line)
                    {
                        float advance = Advance(c);
                        if (x > 0f && x + advance > wrapWidth)
                        {
                            lines++;
                            x = 0f;
                        }
                        x += advance;
                    }
                }
                return lines * m_FontSize * m_LineSpacing;
            }
        }

        private string ShownText()
        {
            return m_RichText ? s_RichTags.Replace(m_Text, string.Empty) : m_Text;
        }

        private float LineWidth(string line)
        {
            float w = 0f;
            foreach (char c in line)
            {
                w += Advance(c);
            }
            return w;
        }

        private float Advance(char c)
        {
            return c >= '\u2E80' ? m_FontSize : m_FontSize * 0.5f;
        }
    }
}
