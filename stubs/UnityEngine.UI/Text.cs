// Stand-in for Unity's UnityEngine.UI.Text.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get => m_Text; set { value ??= string.Empty; if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool alignByGeometry { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public float pixelsPerUnit => 1f;

        // No font is rendered: sizes are estimated from the character count and the font size.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in text.Split('\n')) longest = System.Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
        public virtual float preferredHeight => text.Split('\n').Length * fontSize * 1.2f * lineSpacing;
        public override Texture mainTexture => null;
    }
}
