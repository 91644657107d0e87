// Stand-in for TextMesh Pro's text components (TMPro: TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_SubMeshUI).
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// Holds the text and its settings. No glyphs are drawn: the layout in textInfo and the sizes
    /// are estimated from the character count and the font size (half the size wide, 1.2 times it high).
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36f;
        [NonSerialized] private TMP_TextInfo m_textInfo;
        private bool m_layoutDirty = true;
        private string m_parsedText = string.Empty;

        public virtual string text
        {
            get => m_text;
            set { value ??= string.Empty; if (m_text == value) return; m_text = value; MarkChanged(); }
        }

        public TMP_FontAsset font { get; set; }
        public virtual Material fontSharedMaterial { get => m_Material; set => m_Material = value; }
        public virtual Material fontMaterial { get => m_Material; set => m_Material = value; }
        public float fontSize { get => m_fontSize; set { if (m_fontSize != value) { m_fontSize = value; MarkChanged(); } } }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public FontWeight fontWeight { get; set; } = FontWeight.Regular;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)alignment & 0xFF);
            set => alignment = (TextAlignmentOptions)(((int)alignment & 0xFF00) | (int)value);
        }
        public VerticalAlignmentOptions verticalAlignment
        {
            get => (VerticalAlignmentOptions)((int)alignment & 0xFF00);
            set => alignment = (TextAlignmentOptions)(((int)alignment & 0xFF) | (int)value);
        }
        public bool enableWordWrapping { get; set; } = true;
        public TextWrappingModes textWrappingMode { get => enableWordWrapping ? TextWrappingModes.Normal : TextWrappingModes.NoWrap; set => enableWordWrapping = value != TextWrappingModes.NoWrap; }
        public TextOverflowModes overflowMode { get; set; }
        public bool richText { get => m_richText; set { if (m_richText != value) { m_richText = value; MarkChanged(); } } }
        private bool m_richText = true;
        public bool parseCtrlCharacters { get; set; } = true;
        public bool isRightToLeftText { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleWords { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public int firstVisibleCharacter { get; set; }
        public int pageToDisplay { get; set; } = 1;
        public Vector4 margin { get; set; }
        public float lineSpacing { get; set; }
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public TMP_ColorGradient colorGradientPreset { get; set; }
        public bool enableVertexGradient { get; set; }
        public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);
        public TMP_SpriteAsset spriteAsset { get; set; }
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }
        public bool autoSizeTextContainer { get; set; }
        public bool havePropertiesChanged { get; set; }
        public bool isTextOverflowing => false;
        public bool isTextTruncated => false;
        public int firstOverflowCharacterIndex => -1;

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public TMP_TextInfo textInfo { get { UpdateLayout(); return m_textInfo; } }

        public virtual float preferredWidth => GetPreferredValues().x;
        public virtual float preferredHeight => GetPreferredValues().y;
        public float renderedWidth => GetRenderedValues().x;
        public float renderedHeight => GetRenderedValues().y;
        public float flexibleWidth => -1f;
        public float flexibleHeight => -1f;
        public float minWidth => 0f;
        public float minHeight => 0f;

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0, 0f, 0f);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1, 0f);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetText(char[] sourceText) => text = sourceText == null ? string.Empty : new string(sourceText);
        public void SetText(char[] sourceText, int start, int length) => text = sourceText == null ? string.Empty : new string(sourceText, start, length);
        public void SetCharArray(char[] sourceText) => SetText(sourceText);

        /// TextMesh Pro's format: {0}, {1}, {2} with an optional ":N" giving the number of decimals.
        private static string Format(string format, float arg0, float arg1, float arg2)
        {
            if (format == null) return string.Empty;
            var sb = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                int close = c == '{' ? format.IndexOf('}', i) : -1;
                if (close > i)
                {
                    string spec = format.Substring(i + 1, close - i - 1);
                    string[] parts = spec.Split(':');
                    if (int.TryParse(parts[0], out int index) && index >= 0 && index <= 2)
                    {
                        float v = index == 0 ? arg0 : index == 1 ? arg1 : arg2;
                        int decimals = parts.Length > 1 && int.TryParse(parts[1], out int d) ? d : 0;
                        sb.Append(v.ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture));
                        i = close;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private void MarkChanged()
        {
            m_layoutDirty = true;
            havePropertiesChanged = true;
            SetVerticesDirty();
            SetLayoutDirty();
        }

        public string GetParsedText() { UpdateLayout(); return m_parsedText; }

        public void ForceMeshUpdate() => ForceMeshUpdate(false, false);
        public virtual void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false)
        {
            m_layoutDirty = true;
            UpdateLayout();
            havePropertiesChanged = false;
        }

        public virtual void UpdateVertexData() { }
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
        public virtual void UpdateMeshPadding() { }
        public virtual void ClearMesh() { }

        public Vector2 GetPreferredValues() => Measure(m_text, false);
        public Vector2 GetPreferredValues(float width, float height) => Measure(m_text, false);
        public Vector2 GetPreferredValues(string text) => Measure(text, false);
        public Vector2 GetPreferredValues(string text, float width, float height) => Measure(text, false);
        public Vector2 GetRenderedValues() => Measure(m_text, true);
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters) => Measure(m_text, onlyVisibleCharacters);

        private float Advance => m_fontSize * 0.5f + characterSpacing * 0.01f * m_fontSize;
        private float LineHeight => m_fontSize * 1.2f + lineSpacing * 0.01f * m_fontSize;

        private Vector2 Measure(string source, bool trimWhiteSpace)
        {
            string plain = StripTags(source, null);
            if (plain.Length == 0) return Vector2.zero;
            string[] lines = plain.Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Math.Max(longest, trimWhiteSpace ? line.TrimEnd().Length : line.Length);
            return new Vector2(longest * Advance + margin.x + margin.z, lines.Length * LineHeight + margin.y + margin.w);
        }

        /// Removes rich text tags (when richText is on) and reports each link found.
        private string StripTags(string source, TMP_TextInfo info)
        {
            source ??= string.Empty;
            if (!m_richText) return source;
            var sb = new StringBuilder(source.Length);
            int linkStart = -1;
            string linkId = null;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    if (close > i + 1)
                    {
                        string tag = source.Substring(i + 1, close - i - 1);
                        if (IsTag(tag))
                        {
                            string lower = tag.ToLowerInvariant();
                            if (lower == "br") sb.Append('\n');
                            else if (lower.StartsWith("link"))
                            {
                                linkStart = sb.Length;
                                int eq = tag.IndexOf('=');
                                linkId = eq >= 0 ? tag.Substring(eq + 1).Trim().Trim('"', '\'') : string.Empty;
                            }
                            else if (lower == "/link" && linkStart >= 0 && info != null)
                            {
                                info.AddLink(new TMP_LinkInfo(this, linkId, linkStart, sb.Length - linkStart, sb.ToString(linkStart, sb.Length - linkStart)));
                                linkStart = -1;
                            }
                            i = close;
                            continue;
                        }
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static bool IsTag(string tag)
        {
            string t = tag.StartsWith("/") ? tag.Substring(1) : tag;
            if (t.Length == 0) return tag == "/";
            return char.IsLetter(t[0]) || t[0] == '#';
        }

        private void UpdateLayout()
        {
            if (!m_layoutDirty && m_textInfo != null) return;
            m_layoutDirty = false;
            var info = m_textInfo ??= new TMP_TextInfo(this);
            info.Clear();
            string plain = StripTags(m_text, info);
            m_parsedText = plain;
            var c32 = (Color32)color;
            int line = 0, visible = 0;
            float x = 0f;
            var chars = new TMP_CharacterInfo[plain.Length];
            for (int i = 0; i < plain.Length; i++)
            {
                char ch = plain[i];
                bool isVisible = !char.IsWhiteSpace(ch) && i < maxVisibleCharacters;
                float top = -line * LineHeight;
                chars[i] = new TMP_CharacterInfo
                {
                    character = ch,
                    index = i,
                    lineNumber = line,
                    pointSize = m_fontSize,
                    isVisible = isVisible,
                    materialReferenceIndex = 0,
                    vertexIndex = isVisible ? visible * 4 : 0,
                    color = c32,
                    origin = x,
                    xAdvance = x + Advance,
                    ascender = top,
                    descender = top - LineHeight,
                    topLeft = new Vector3(x, top, 0f),
                    topRight = new Vector3(x + Advance, top, 0f),
                    bottomLeft = new Vector3(x, top - LineHeight, 0f),
                    bottomRight = new Vector3(x + Advance, top - LineHeight, 0f)
                };
                if (isVisible) visible++;
                if (ch == '\n') { line++; x = 0f; } else x += Advance;
            }
            info.characterInfo = chars;
            info.characterCount = plain.Length;
            info.spaceCount = 0;
            foreach (char ch in plain) if (ch == ' ') info.spaceCount++;
            info.lineCount = plain.Length == 0 ? 0 : line + 1;
            info.wordCount = plain.Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
            var colors = new Color32[visible * 4];
            for (int i = 0; i < colors.Length; i++) colors[i] = c32;
            info.meshInfo = new[] { new TMP_MeshInfo { colors32 = colors, vertices = new Vector3[visible * 4] } };
            info.materialCount = 1;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }

    public class TMP_SubMeshUI : MaskableGraphic
    {
        public TMP_FontAsset fontAsset { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public bool isDefaultMaterial { get; set; }
    }

    public class TMP_SubMesh : MonoBehaviour
    {
        public TMP_FontAsset fontAsset { get; set; }
        public Material sharedMaterial { get; set; }
    }
}
