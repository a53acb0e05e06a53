// Stand-in for Unity's UI text (UnityEngine.UI.Text, UnityEngine's Font, TextGenerator and friends).
// Text is laid out plainly, with no font files: every character has the same advance (half the
// font size) and gets one quad of four vertices, in string order; rich-text tags and line breaks
// get zero-size quads, and four more vertices close the text, as Unity's generator leaves them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public class TextGenerator
    {
        static readonly Regex s_Tag = new Regex(@"\G</?(b|i|size|color|material|quad)\b[^<>]*>");
        static readonly Regex s_QuadSize = new Regex(@"\b(size|width)=(\d*\.?\d+)");
        readonly List<UIVertex> m_Verts = new List<UIVertex>();

        /// <summary>Four vertices per character of the last text (top-left, top-right, bottom-right, bottom-left), then four closing ones.</summary>
        public IList<UIVertex> verts => m_Verts;

        /// <summary>
        /// Lays the text out inside a rectangle of generationExtents around pivot: lines break at
        /// '\n' and, when wrapping, before a character that would pass the right edge; each line
        /// is placed by the anchor. A quad tag takes the room its size and width ask for.
        /// </summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            str = str ?? "";
            float scale = settings.scaleFactor > 0 ? settings.scaleFactor : 1;
            float size = settings.fontSize * scale, advance = size * 0.5f;
            float lineHeight = size * (settings.lineSpacing > 0 ? settings.lineSpacing : 1);
            Vector2 extents = settings.generationExtents * scale;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap;

            // Each character's line, left edge and box size; then each line's width.
            int n = str.Length;
            var line = new int[n + 1];
            var left = new float[n + 1];
            var box = new Vector2[n + 1];
            var lineWidths = new List<float> { 0 };
            float pen = 0;
            for (int i = 0; i < n; i++)
            {
                Match tag = settings.richText ? s_Tag.Match(str, i) : Match.Empty;
                if (tag.Success)
                {
                    if (tag.Groups[1].Value == "quad") box[i] = QuadSize(tag.Value, size);
                    if (wrap && pen > 0 && pen + box[i].x > extents.x) { lineWidths.Add(0); pen = 0; }
                    for (int j = i; j < i + tag.Length; j++) { line[j] = lineWidths.Count - 1; left[j] = pen; }
                    pen += box[i].x;
                    lineWidths[lineWidths.Count - 1] = pen;
                    i += tag.Length - 1;
                    continue;
                }
                if (str[i] == '\n')
                {
                    line[i] = lineWidths.Count - 1;
                    left[i] = pen;
                    lineWidths.Add(0);
                    pen = 0;
                    continue;
                }
                if (wrap && pen > 0 && pen + advance > extents.x) { lineWidths.Add(0); pen = 0; }
                line[i] = lineWidths.Count - 1;
                left[i] = pen;
                box[i] = new Vector2(advance, size);
                pen += advance;
                lineWidths[lineWidths.Count - 1] = pen;
            }
            line[n] = lineWidths.Count - 1;
            left[n] = pen;

            Vector2 anchor = UI.Text.GetTextAnchorPivot(settings.textAnchor);
            var rect = new Rect(-Vector2.Scale(settings.pivot, extents), extents);
            float top = rect.yMin + rect.height * anchor.y + lineWidths.Count * lineHeight * (1 - anchor.y);
            for (int i = 0; i <= n; i++)
            {
                float x = rect.xMin + (rect.width - lineWidths[line[i]]) * anchor.x + left[i];
                float bottom = top - line[i] * lineHeight - size;
                AddQuad(new Vector2(x, bottom), box[i], settings.color);
            }
            return true;
        }

        static Vector2 QuadSize(string tag, float fontSize)
        {
            float size = fontSize, width = 1;
            foreach (Match m in s_QuadSize.Matches(tag))
            {
                float v = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                if (m.Groups[1].Value == "size") size = v;
                else width = v;
            }
            return new Vector2(size * width, size);
        }

        void AddQuad(Vector2 min, Vector2 size, Color32 color)
        {
            Vector2 max = min + size;
            m_Verts.Add(new UIVertex { position = new Vector3(min.x, max.y), color = color, uv0 = new Vector2(0, 1) });
            m_Verts.Add(new UIVertex { position = new Vector3(max.x, max.y), color = color, uv0 = new Vector2(1, 1) });
            m_Verts.Add(new UIVertex { position = new Vector3(max.x, min.y), color = color, uv0 = new Vector2(1, 0) });
            m_Verts.Add(new UIVertex { position = new Vector3(min.x, min.y), color = color, uv0 = new Vector2(0, 0) });
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        static Font DefaultFont => Resources.GetBuiltinResource<Font>("Arial.ttf");

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font = DefaultFont;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] float m_LineSpacing = 1;
        [SerializeField] bool m_RichText = true;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [NonSerialized] TextGenerator m_TextCache;
        [NonSerialized] protected bool m_DisableFontTextureRebuiltCallback;
        readonly UIVertex[] m_Quad = new UIVertex[4];

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }
        public Font font { get { return m_Font; } set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { Set(ref m_FontSize, value); } }
        public TextAnchor alignment { get { return m_Alignment; } set { Set(ref m_Alignment, value); } }
        /// <summary>All characters have the same box here, so this changes nothing in the layout.</summary>
        public bool alignByGeometry { get { return m_AlignByGeometry; } set { Set(ref m_AlignByGeometry, value); } }
        /// <summary>Lines past the bottom are kept either way.</summary>
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { Set(ref m_VerticalOverflow, value); } }
        public TextGenerator cachedTextGenerator => m_TextCache ?? (m_TextCache = new TextGenerator());

        /// <summary>Pixels per unit of the canvas above, 1 without one.</summary>
        public float pixelsPerUnit
        {
            get
            {
                Canvas canvas = GetComponentInParent<Canvas>();
                return canvas != null ? canvas.scaleFactor : 1;
            }
        }

        void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            SetVerticesDirty();
        }

        /// <summary>Where the anchor sits in the rectangle: (0,1) upper left to (1,0) lower right.</summary>
        public static Vector2 GetTextAnchorPivot(TextAnchor anchor) =>
            new Vector2((int)anchor % 3 * 0.5f, 1 - (int)anchor / 3 * 0.5f);

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            font = m_Font,
            color = color,
            fontSize = m_FontSize,
            lineSpacing = m_LineSpacing,
            richText = m_RichText,
            scaleFactor = pixelsPerUnit,
            textAnchor = m_Alignment,
            alignByGeometry = m_AlignByGeometry,
            horizontalOverflow = m_HorizontalOverflow,
            verticalOverflow = m_VerticalOverflow,
            generationExtents = extents,
            pivot = rectTransform.pivot,
        };

        /// <summary>One quad per character of text, in order; the generator's closing four vertices are left out.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (font == null) return;
            cachedTextGenerator.Populate(text, GetGenerationSettings(rectTransform.rect.size));
            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1 / pixelsPerUnit;
            for (int i = 0; i < verts.Count - 4; i++)
            {
                m_Quad[i & 3] = verts[i];
                m_Quad[i & 3].position *= unitsPerPixel;
                if ((i & 3) == 3) toFill.AddUIVertexQuad(m_Quad);
            }
        }
    }
}
