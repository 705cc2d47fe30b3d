// Stand-in for Unity's Text: holds the string and font settings; preferred sizes are estimated from length and font size.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] protected string m_Text = String.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    if (String.IsNullOrEmpty(m_Text))
                        return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; SetAllDirty(); }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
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

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { m_BestFit = value; }
        }

        public int resizeTextMinSize
        {
            get { return m_MinSize; }
            set { m_MinSize = value; }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { m_MaxSize = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        public VerticalWrapMode verticalOverflow
        {
            get { return m_VerticalOverflow; }
            set { m_VerticalOverflow = value; }
        }

        /// <summary>
        /// Unity measures glyphs with the font; here each character is half the font size wide and
        /// a line is 1.15 times the size times the line spacing, so a 14-point line of 10
        /// characters gives a width of 70 and a height of 16.1, with rich-text tags counted as
        /// characters.
        /// </summary>
        private float CharWidth { get { return Mathf.Max(1, m_FontSize) * 0.5f; } }
        private float LineHeight { get { return Mathf.Max(1, m_FontSize) * 1.15f * m_LineSpacing; } }

        private string[] Lines
        {
            get { return (text ?? "").Replace("\r", "").Split('\n'); }
        }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in Lines)
                    longest = Math.Max(longest, line.Length);
                return longest * CharWidth;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                bool wrap = m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f;
                if (string.IsNullOrEmpty(text))
                    return 0f;
                int count = 0;
                foreach (var line in Lines)
                    count += wrap ? Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / width)) : 1;
                return count * LineHeight;
            }
        }
    }
}
