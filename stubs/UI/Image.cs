// Stand-in for Unity's UI images (UnityEngine.UI): Image (a sprite, optionally filled from the
// left), RawImage (a texture) and Mask. Their meshes are plain quads over their rectangles.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }
        /// <summary>Sliced and Tiled draw as Simple; Filled draws the left fillAmount of the image.</summary>
        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); }
        }
        /// <summary>
        /// With no sprite this stub always gives the white texture, whereas Unity's Image first
        /// gives the material's main texture when the material has one.
        /// </summary>
        public override Texture mainTexture => m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : s_WhiteTexture;

        /// <summary>Sizes the rectangle to the sprite's size in pixels.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = m_Sprite.rect.size;
            SetAllDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            Vector2 uvMin = Vector2.zero, uvMax = Vector2.one;
            if (m_Sprite != null)
            {
                Rect s = m_Sprite.rect;
                if (m_Sprite.texture != null)
                {
                    Vector2 tex = new Vector2(m_Sprite.texture.width, m_Sprite.texture.height);
                    uvMin = new Vector2(s.xMin / tex.x, s.yMin / tex.y);
                    uvMax = new Vector2(s.xMax / tex.x, s.yMax / tex.y);
                }
            }
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount <= 0) return;
                r.width *= m_FillAmount;
                uvMax.x = Mathf.LerpUnclamped(uvMin.x, uvMax.x, m_FillAmount);
            }
            AddQuad(vh, r.min, r.max, color, uvMin, uvMax);
        }

    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture
        {
            get { return m_Texture; }
            set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); }
        }
        /// <summary>
        /// With no texture this always gives the white texture, whereas Unity's RawImage first
        /// falls back to the material's main texture when there is one.
        /// </summary>
        public override Texture mainTexture => m_Texture != null ? m_Texture : s_WhiteTexture;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            AddQuad(vh, r.min, r.max, color, m_UVRect.min, m_UVRect.max);
        }
    }

    /// <summary>Marks its rectangle as a mask for its children; nothing is clipped here.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
    }
}
