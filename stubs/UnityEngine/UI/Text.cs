// Stand-in for UnityEngine.UI.Text (part of the engine stand-in, see README).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    // Keeps the string and font settings. preferredHeight is measured plainly: each glyph
    // advances half the font size (a full one for CJK and other wide characters), a line is the font
    // size times lineSpacing high, and lines wrap at the rect's width.
    public class Text : MaskableGraphic
    {
        private static readonly Regex s_RichTags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] private string m_Text = string.Empty;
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

        private float Advance(char c)
        {
            return c >= '\u2E80' ? m_FontSize : m_FontSize * 0.5f;
        }
    }
}
