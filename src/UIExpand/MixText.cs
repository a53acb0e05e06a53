/*
 * A Text that mixes inline sprites and clickable links into its string. GetOutputText turns each
 * href tag into blue-coloured text and records the vertex range of the link text.
 * SetVerticesDirtyMy then scans that output for quad tags and works out each sprite's atlas UVs.
 * OnPopulateMesh builds the text mesh, blanks the UVs of each quad character and places the
 * sprites at that character's vertices. It hands one combined mesh to the child SpriteGraphic,
 * then measures the link boxes that OnPointerClick tests. SetVerticesDirtyMy must run before a
 * mesh build, because OnPopulateMesh reads the output text and lists it fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Text;
using System.Globalization;

namespace UIExpand
{
    /// <summary>
    /// 动态文本，支持图文混排
    /// </summary>
    [AddComponentMenu("UI/MixText", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    public class MixText : Text, IPointerClickHandler
    {
        /// <summary>
        /// Groups 1 to 5 capture size, width, type, index and len in that fixed attribute order. A
        /// tag written in another order does not match and is not treated as a sprite.
        /// </summary>
        private static readonly Regex m_spriteTagRegex = new Regex(@"<quad size=(\d*\.?\d+%?) width=(\d*\.?\d+%?) type=(.+?) index=(\d*\.?\d+%?) len=(\d*\.?\d+%?) />", RegexOptions.Singleline);

        private static readonly StringBuilder s_TextBuilder = new StringBuilder();
        /// <summary>
        /// Group 1 is the link target up to the first space or '&gt;'; group 2 is the link text,
        /// matched lazily up to the first closing a tag.
        /// </summary>
        private static readonly Regex s_HrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

        public class HrefClickEvent : UnityEvent<string> { }

        // 超链接信息类
        private class HrefInfo
        {
            /// <summary>
            /// Both indices count vertices of the text mesh, four per character. boxes holds one
            /// rectangle for each line the link spans, rebuilt on every mesh build.
            /// </summary>
            public int startIndex;
            public int endIndex;
            public string name;
            public readonly List<Rect> boxes = new List<Rect>();
        }

        // 图片信息
        private List<SpriteTagInfor> listTagInfor;//tag属性信息
        private List<SpriteDrawInfor> listSprite;//绘制图片的顶点信息

        /// <summary>
        /// Found among the children in Awake. Without it, neither the sprite lists nor the link
        /// boxes are ever computed.
        /// </summary>
        SpriteGraphic m_spriteGraphic;

        protected override void Awake()
        {
            base.Awake();
            alignByGeometry = true;
            verticalOverflow = VerticalWrapMode.Overflow;
            if (m_spriteGraphic == null)
            {
                m_spriteGraphic = GetComponentInChildren<SpriteGraphic>();
            }
            SetVerticesDirtyMy();
        }

        public override string text
        {
            get
            {
                return base.text;
            }
            set
            {
                // Setting base.text only marks the mesh dirty, so the lists rebuilt right after
                // are ready when OnPopulateMesh runs.
                base.text = value;
                SetVerticesDirtyMy();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Application.isPlaying)
                SetVerticesDirtyMy();
        }

        //计算图片像素信息
        public void SetVerticesDirtyMy()
        {
            // OnPopulateMesh also stops early when this is null, so the lists, still null here,
            // are never read.
            if (m_spriteGraphic == null)
                return;

            // Quad tags are searched in the output text, not the raw text, so strIndex also counts
            // the characters of the inserted colour tags.
            m_OutputText = GetOutputText();
            listTagInfor = new List<SpriteTagInfor>();
            MatchCollection matches = m_spriteTagRegex.Matches(m_OutputText);
            foreach (Match match in matches)
            {
                SpriteTagInfor _tInfo = new SpriteTagInfor();
                _tInfo.type = match.Groups[3].Value;
                _tInfo.spIndex = int.Parse(match.Groups[4].Value);
                _tInfo.strIndex = match.Index;
                // Height is size and width is size times the width ratio: size=20 width=1.5 gives
                // a 30 by 20 sprite.
                _tInfo.size = new Vector2(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) * float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture));
                _tInfo.len = int.Parse(match.Groups[5].Value);
                _tInfo.Length = match.Length;
                listTagInfor.Add(_tInfo);
            }
            listSprite = new List<SpriteDrawInfor>();

            for (int i = 0; i < listTagInfor.Count; i++)
            {
                SpriteDrawInfor sprTemp = new SpriteDrawInfor();
                Vector2 texSize = new Vector2(m_spriteGraphic.mainTexture.width, m_spriteGraphic.mainTexture.height);
                // Every tag shares the SpriteGraphic's texture as one atlas, and row is the number
                // of cells across it. For example, a 256 by 128 texture with 32-pixel cells gives
                // row 8 and col 4, and a cell larger than the texture is clamped to 1.
                int row = Mathf.FloorToInt(texSize.x / m_spriteGraphic.spSize.x);
                int col = Mathf.FloorToInt(texSize.y / m_spriteGraphic.spSize.y);
                if (row <= 0)
                    row = 1;
                if (col <= 0)
                    col = 1;
                m_spriteGraphic.aniLength = listTagInfor[i].len;
                if (listTagInfor[i].type == "Image")
                {
                    m_spriteGraphic.aniLength = 1;                    
                }
                Rect uvpos = new Rect((listTagInfor[i].spIndex % row) * m_spriteGraphic.spSize.x,
                   Mathf.FloorToInt(listTagInfor[i].spIndex / row) * m_spriteGraphic.spSize.y, m_spriteGraphic.spSize.x, m_spriteGraphic.spSize.y);
                sprTemp.uv = new Vector2[4];
                // Corners are ordered bottom-left, top-right, bottom-right, top-left, the same
                // order CalcQuadTag uses for the vertices.
                sprTemp.uv[0] = new Vector2(uvpos.x / texSize.x, uvpos.y / texSize.y);
                sprTemp.uv[1] = new Vector2((uvpos.x + uvpos.width) / texSize.x, (uvpos.y + uvpos.height) / texSize.y);
                sprTemp.uv[2] = new Vector2((uvpos.x + uvpos.width) / texSize.x, (uvpos.y) / texSize.y);
                sprTemp.uv[3] = new Vector2(uvpos.x / texSize.x, (uvpos.y + uvpos.height) / texSize.y);

                //以下最后通过CalcQuadTag计算补充
                sprTemp.triangles = new int[6];
                // vertices stay unset until CalcQuadTag fills them during the next mesh build.
                listSprite.Add(sprTemp);
            }

        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);
            if (font == null)
                return;
            if (m_spriteGraphic == null)
                return;

            // We don't care if we the font Texture changes while we are doing our Update.
            // The end result of cachedTextGenerator will be valid for this instance.
            // Otherwise we'll be unregistered and re-registered in a loop.
            m_DisableFontTextureRebuiltCallback = true;

            // The generator runs again at the rect's size on m_OutputText, so the href tags are
            // already colour tags while the quad tags are still in place.
            Vector2 extents = rectTransform.rect.size;
            var settings = GetGenerationSettings(extents);
            cachedTextGenerator.Populate(m_OutputText, settings);

            // Apply the offset to the vertices
            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1 / pixelsPerUnit;
            //Last 4 verts are always a new line...
            int vertCount = verts.Count - 4;

            toFill.Clear();

            Rect rootRect = rectTransform.rect;
            Vector2 anchorPivot = Text.GetTextAnchorPivot(alignment);
            Vector2 roundingOffset = Vector2.zero;
            roundingOffset.x = anchorPivot.x == 1 ? rootRect.xMax : rootRect.xMin;
            roundingOffset.y = anchorPivot.y == 0 ? rootRect.yMin : rootRect.yMax;

            // roundingOffset is how far the anchor corner moves when snapped to the pixel grid;
            // when it is not zero, every vertex is shifted by it below.
            roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;

            for (int j = 0; j < listTagInfor.Count; j++)
            {
                // This assumes each character of the output, tags included, owns four vertices, so
                // a tag at output index 12 covers vertices 48 to 51. Setting all four to UV (0,0)
                // makes that quad sample one texel instead of its glyph.
                for (int i = listTagInfor[j].strIndex * 4; i < listTagInfor[j].strIndex * 4 + 4; i++)
                {
                    UIVertex vertex = verts[i];
                    vertex.uv0 = Vector2.zero;
                    verts[i] = vertex;
                }
            }

            if (roundingOffset != Vector2.zero)
            {
                for (int i = 0; i < vertCount; ++i)
                {
                    // i & 3 cycles through 0 to 3, so a full quad is added after every fourth
                    // vertex.
                    int tempVertsIndex = i & 3;
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                    m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                    m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;

                    if (tempVertsIndex == 3)
                        toFill.AddUIVertexQuad(m_TempVerts);
                }
            }
            else
            {
                for (int i = 0; i < vertCount; ++i)
                {
                    int tempVertsIndex = i & 3;
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;

                    if (tempVertsIndex == 3)
                        toFill.AddUIVertexQuad(m_TempVerts);
                }
            }



            // Reads back the vertices already scaled and shifted in toFill, so the sprites line up
            // with the text as drawn.
            var verts_log = new List<UIVertex>();
            for (int i = 0; i < vertCount; ++i)
            {
                UIVertex temp;
                temp = new UIVertex();
                toFill.PopulateUIVertex(ref temp, i);
                verts_log.Add(temp);
            }

            CalcQuadTag(verts_log);

            m_DisableFontTextureRebuiltCallback = false;

            Mesh mesh = new Mesh();
            List<Vector3> vtsList = new List<Vector3>();
            List<Vector2> uvList = new List<Vector2>();
            List<int> triangleList = new List<int>();

            //把所有图片整合成一个mesh
            for (int i = 0; i < listSprite.Count; i++)
            {
                for (int j = 0; j < listSprite[i].vertices.Length; j++)
                    vtsList.Add(listSprite[i].vertices[j]);
            }
            for (int i = 0; i < listSprite.Count; i++)
            {
                for (int j = 0; j < listSprite[i].uv.Length; j++)
                    uvList.Add(listSprite[i].uv[j]);
            }
            for (int i = 0; i < listSprite.Count; i++)
            {
                for (int j = 0; j < listSprite[i].triangles.Length; j++)
                    triangleList.Add(listSprite[i].triangles[j]);
            }

            // Triangle indices are rewritten from each sprite's place in the combined list: sprite
            // 2 uses vertices 8 to 11, with triangles 8,9,10 and 9,8,11.
            for (int i = 0; i < triangleList.Count; i++)//重置 Triangle
            {
                if (i % 6 == 0)
                {
                    int nn = i / 6;
                    triangleList[i + 0] = 0 + 4 * nn;
                    triangleList[i + 1] = 1 + 4 * nn;
                    triangleList[i + 2] = 2 + 4 * nn;

                    triangleList[i + 3] = 1 + 4 * nn;
                    triangleList[i + 4] = 0 + 4 * nn;
                    triangleList[i + 5] = 3 + 4 * nn;
                }
            }

            // A new Mesh holding every sprite is built on each rebuild and passed to the
            // SpriteGraphic in one call.
            mesh.vertices = vtsList.ToArray();
            mesh.uv = uvList.ToArray();
            mesh.triangles = triangleList.ToArray();
            m_spriteGraphic.SetMeshAndChange(mesh);

            //超链接
            UIVertex vert = new UIVertex();
            foreach (var hrefInfo in m_HrefInfos)
            {
                hrefInfo.boxes.Clear();
                // A link whose first vertex lies past the generated vertices gets no boxes and
                // cannot be clicked.
                if (hrefInfo.startIndex >= toFill.currentVertCount)
                    continue;
                // The box starts as a point at the link's first vertex and grows with each
                // following vertex.
                toFill.PopulateUIVertex(ref vert, hrefInfo.startIndex);
                var pos = vert.position;
                Bounds bounds = new Bounds(pos, Vector3.zero);
                for (int i = hrefInfo.startIndex, m = hrefInfo.endIndex; i < m; i++)
                {
                    if (i >= toFill.currentVertCount)
                        break;

                    toFill.PopulateUIVertex(ref vert, i);
                    pos = vert.position;
                    // A vertex left of the box marks a wrap to a new line, so the box so far is
                    // saved and a new one begins; a link that wraps once ends with two rects.
                    if (pos.x < bounds.min.x) // 换行重新添加包围框
                    {
                        hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
                        bounds = new Bounds(pos, Vector3.zero);
                    }
                    else
                        bounds.Encapsulate(pos); //扩展包围框 
                }
                // The box for the last line is added after the loop.
                hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
            }
        }


        private readonly UIVertex[] m_TempVerts = new UIVertex[4];

        //顶点位置信息转换
        private void CalcQuadTag(IList<UIVertex> verts)
        {
            if (m_spriteGraphic == null)
                return;

            for (int i = 0; i < listSprite.Count; i++)
            {
                SpriteDrawInfor _sp = listSprite[i];
                // The sprite's origin is the fourth vertex of its tag character, index 4 *
                // strIndex + 3; from there the quad extends size.x to the right and size.y up.
                _sp.textpos = verts[((listTagInfor[i].strIndex + 1) * 4) - 1].position;

                _sp.vertices = new Vector3[4];
                _sp.vertices[0] = new Vector3(0, 0, 0) + _sp.textpos;
                _sp.vertices[1] = new Vector3(listTagInfor[i].size.x, listTagInfor[i].size.y, 0) + _sp.textpos;
                _sp.vertices[2] = new Vector3(listTagInfor[i].size.x, 0, 0) + _sp.textpos;
                _sp.vertices[3] = new Vector3(0, listTagInfor[i].size.y, 0) + _sp.textpos;
            }

        }

        // 超链接相关
        private readonly List<HrefInfo> m_HrefInfos = new List<HrefInfo>();
        [SerializeField]
        private HrefClickEvent m_OnHrefClick = new HrefClickEvent();
        public HrefClickEvent onHrefClick
        {
            get { return m_OnHrefClick; }
            set { m_OnHrefClick = value; }
        }
        string m_OutputText;
        protected string GetOutputText()
        {
            // The builder and the link list are reset together, so the output and m_HrefInfos
            // always describe the same text.
            s_TextBuilder.Length = 0;
            m_HrefInfos.Clear();
            int indexText = 0;
            foreach (Match match in s_HrefRegex.Matches(text))
            {
                // Text between the previous link and this one is copied as is, and the a tags
                // themselves are dropped.
                s_TextBuilder.Append(text.Substring(indexText, match.Index - indexText));
                s_TextBuilder.Append("<color=blue>");

                Group hrefMatch = match.Groups[1];
                // Indices include the colour tag just appended: link text of 5 characters starting
                // at output index 20 gives startIndex 80 and endIndex (20 + 5 - 1) * 4 + 3 = 99.
                var hrefInfo = new HrefInfo
                {
                    startIndex = s_TextBuilder.Length * 4, // 超链接里的文本串在mesh中对应的顶点起始索引
                    endIndex = (s_TextBuilder.Length + match.Groups[2].Length - 1) * 4 + 3,
                    name = hrefMatch.Value
                };
                m_HrefInfos.Add(hrefInfo);

                s_TextBuilder.Append(match.Groups[2].Value);
                s_TextBuilder.Append("</color>");

                indexText = match.Index + match.Length;
            }
            s_TextBuilder.Append(text.Substring(indexText, text.Length - indexText));

            return s_TextBuilder.ToString();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector2 lp;
            // The click is turned into the rect's local space, the space the boxes were measured
            // in. Only the first link whose box contains it fires.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out lp);

            foreach (var hrefInfo in m_HrefInfos)
            {
                List<Rect> boxes = hrefInfo.boxes;
                for (var i = 0; i < boxes.Count; ++i)
                {
                    if (boxes[i].Contains(lp))
                    {
                        m_OnHrefClick.Invoke(hrefInfo.name);
                        return;
                    }
                }
            }
        }
    }

}
