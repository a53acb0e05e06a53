// Stand-in for the Unity engine's cameras (UnityEngine): Camera with real perspective and
// orthographic projection from its transform (looking along its forward), RenderTexture, and the
// pixel side of Texture2D. Nothing is drawn: a camera renders a black picture, and the screen
// reads as black.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
        [SerializeField] RenderTexture m_TargetTexture;

        void OnEnable() => s_Enabled.Add(this);
        void OnDisable() => s_Enabled.Remove(this);

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => s_Enabled.Find(c => c != null && c.CompareTag("MainCamera"));

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        /// <summary>The part of the screen (or target texture) drawn to, in 0..1.</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public int pixelWidth => Mathf.RoundToInt((m_TargetTexture != null ? m_TargetTexture.width : Screen.width) * m_Rect.width);
        public int pixelHeight => Mathf.RoundToInt((m_TargetTexture != null ? m_TargetTexture.height : Screen.height) * m_Rect.height);
        public float aspect => pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight;

        /// <summary>Half the view's height at the given distance along forward.</summary>
        float HalfHeight(float z) => m_Orthographic ? m_OrthographicSize : z * (float)System.Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>x, y in 0..1 across the view; z the distance along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            if (half == 0) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (half * aspect) * 0.5f, 0.5f + local.y / half * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            var local = new Vector3((position.x - 0.5f) * 2 * half * aspect, (position.y - 0.5f) * 2 * half, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>x, y in pixels of the screen (or target texture); z the distance along forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
            float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
            return new Vector3(m_Rect.x * w + v.x * pixelWidth, m_Rect.y * h + v.y * pixelHeight, v.z);
        }

        /// <summary>Draws the view into the target texture: nothing is drawn, so it is cleared to black.</summary>
        public void Render()
        {
            if (m_TargetTexture != null) System.Array.Fill(m_TargetTexture.Pixels, new Color32(0, 0, 0, 255));
        }
    }

    public class RenderTexture : Texture
    {
        Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>The texture Texture2D.ReadPixels reads from; null reads the screen.</summary>
        public static RenderTexture active { get; set; }
        public int depth { get; set; }

        internal Color32[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color32[width * height];
                return m_Pixels;
            }
        }

        /// <summary>Frees the picture; it is blank when used again.</summary>
        public void Release() => m_Pixels = null;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    // The pixels of a Texture2D, kept in memory rows from the bottom up, as in Unity.
    public partial class Texture2D
    {
        TextureFormat m_Format = TextureFormat.RGBA32;
        Color32[] m_Pixels;

        /// <summary>No mip maps are kept, so mipChain changes nothing.</summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
            m_Format = textureFormat;
        }

        Color32[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color32[width * height];
                return m_Pixels;
            }
        }

        /// <summary>Copies the rectangle of RenderTexture.active (or the black screen) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int sw = from != null ? from.width : Screen.width, sh = from != null ? from.height : Screen.height;
            Color32[] src = from?.Pixels, dst = Pixels;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    dst[dy * width + dx] = src == null ? new Color32(0, 0, 0, 255) : src[sy * sw + sx];
                }
        }

        /// <summary>The pixels as bytes in the texture's format: r g b for RGB24, r g b a for RGBA32.</summary>
        public byte[] GetRawTextureData()
        {
            int n = (int)m_Format;
            Color32[] pixels = Pixels;
            var data = new byte[pixels.Length * n];
            for (int i = 0; i < pixels.Length; i++)
            {
                data[i * n] = pixels[i].r;
                data[i * n + 1] = pixels[i].g;
                data[i * n + 2] = pixels[i].b;
                if (n == 4) data[i * n + 3] = pixels[i].a;
            }
            return data;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
        }
        public Color[] GetPixels() => System.Array.ConvertAll(Pixels, p => (Color)p);
        public void SetPixels(Color[] colors)
        {
            Color32[] pixels = Pixels;
            for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i];
        }
        /// <summary>Unity uploads the pixels to the graphics card here; there is none, so nothing to do.</summary>
        public void Apply() { }
    }
}
