// Stands in for UnityEngine.UI.Text and its TextGenerator: it keeps the string and the font settings and
// draws nothing. Lines are the text's own line breaks (no wrapping); preferred sizes are an estimate of a
// character half the font size wide and a line one font size high.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private string m_Text = string.Empty;
        private TextGenerator m_TextCache;

        protected Text()
        {
            useLegacyMeshGeneration = false;
        }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                m_Text = v;
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value) return;
                m_Font = value;
                SetMaterialDirty();
            }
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

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_TextCache == null) m_TextCache = new TextGenerator();
                m_TextCache.Populate(m_Text);
                return m_TextCache;
            }
        }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                    longest = Mathf.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }

        public virtual float preferredHeight
        {
            get { return cachedTextGenerator.lineCount * m_FontSize * m_LineSpacing; }
        }
    }
}

namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class TextGenerator
    {
        private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

        internal void Populate(string text)
        {
            m_Lines.Clear();
            int start = 0;
            while (true)
            {
                m_Lines.Add(new UILineInfo { startCharIdx = start });
                int br = text.IndexOf('\n', start);
                if (br < 0) break;
                start = br + 1;
            }
        }

        public IList<UILineInfo> lines
        {
            get { return m_Lines; }
        }

        public int lineCount
        {
            get { return m_Lines.Count; }
        }
    }
}
