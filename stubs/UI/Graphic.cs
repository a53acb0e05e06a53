// Stand-in for Unity's UI drawing (UnityEngine.UI, UnityEngine): Canvas, CanvasRenderer, UIVertex,
// VertexHelper, Graphic and the mesh effects, and the per-frame rebuild. Nothing is drawn: a dirty
// graphic rebuilds its mesh after LateUpdate (OnPopulateMesh, then each mesh modifier on its
// object) and hands it to its CanvasRenderer, where code and tests can read it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The UI root. Its canvas is a screen-space overlay with no scaling.</summary>
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1;
    }

    /// <summary>Keeps what a graphic hands over for drawing: its mesh, material and alpha.</summary>
    public sealed class CanvasRenderer : Component
    {
        Mesh m_Mesh;
        Material m_Material;
        float m_Alpha = 1;

        /// <summary>The mesh last set (null after Clear): what would be drawn.</summary>
        public Mesh mesh => m_Mesh;
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
        /// <summary>
        /// The texture argument is ignored here, whereas Unity's CanvasRenderer uses it as the main
        /// texture in place of the material's.
        /// </summary>
        public void SetMaterial(Material material, Texture texture) => m_Material = material;
        public void SetAlpha(float alpha) => m_Alpha = alpha;
        public float GetAlpha() => m_Alpha;
        public void Clear() { m_Mesh = null; m_Material = null; }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Builds a UI mesh: vertices (position, colour, uv) and triangles.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector2> m_Uv0s = new List<Vector2>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Positions.Count;

        public void Clear()
        {
            m_Positions.Clear();
            m_Colors.Clear();
            m_Uv0s.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0s.Add(uv0);
        }
        public void AddVert(UIVertex v) => AddVert(v.position, v.color, v.uv0);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Adds four vertices and the two triangles 0-1-2 and 2-3-0 over them.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i];
            vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0s[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Positions[i] = vertex.position;
            m_Colors[i] = vertex.color;
            m_Uv0s[i] = vertex.uv0;
        }

        /// <summary>
        /// No vertex limit is checked here, whereas Unity's VertexHelper throws an
        /// ArgumentException at 65000 vertices or more.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.vertices = m_Positions.ToArray();
            mesh.colors32 = m_Colors.ToArray();
            mesh.uv = m_Uv0s.ToArray();
            mesh.triangles = m_Indices.ToArray();
        }

        public void Dispose() => Clear();
    }

    /// <summary>Rebuilds the dirty layouts, then the dirty graphics, once a frame after LateUpdate.</summary>
    internal static class CanvasUpdateRegistry
    {
        static readonly List<LayoutGroup> s_Layouts = new List<LayoutGroup>();
        static readonly List<Graphic> s_Graphics = new List<Graphic>();

        internal static void Register(LayoutGroup layout)
        {
            if (layout.m_Queued) return;
            layout.m_Queued = true;
            s_Layouts.Add(layout);
        }

        internal static void Register(Graphic graphic)
        {
            if (graphic.m_Queued) return;
            graphic.m_Queued = true;
            s_Graphics.Add(graphic);
        }

        internal static void PerformUpdate()
        {
            // Layouts rebuild in the order they were queued, whereas Unity sorts its layout queue
            // so that elements nearer the root are laid out before those below them.
            LayoutGroup[] layouts = s_Layouts.ToArray();
            s_Layouts.Clear();
            foreach (LayoutGroup l in layouts)
            {
                l.m_Queued = false;
                if (l.IsActive()) Run(l.Rebuild);
            }
            Graphic[] graphics = s_Graphics.ToArray();
            s_Graphics.Clear();
            foreach (Graphic g in graphics)
            {
                g.m_Queued = false;
                if (g.IsActive()) Run(g.Rebuild);
            }
        }

        static void Run(Action rebuild)
        {
            try { rebuild(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        protected static Texture2D s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" };

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [NonSerialized] CanvasRenderer m_CanvasRenderer;
        [NonSerialized] Mesh m_Mesh;
        [NonSerialized] bool m_VertsDirty, m_MaterialDirty;
        [NonSerialized] internal bool m_Queued;
        [NonSerialized] Coroutine m_Fade;

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }
        public virtual Material defaultMaterial => s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")));
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }
        public virtual Texture mainTexture => s_WhiteTexture;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }
        /// <summary>Kept for callers; the mesh is built through the VertexHelper either way.</summary>
        protected bool useLegacyMeshGeneration { get; set; } = true;

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.Register(this);
        }
        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.Register(this);
        }

        /// <summary>No pixel snapping on this canvas: the point stays.</summary>
        public Vector2 PixelAdjustPoint(Vector2 point) => point;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
        protected override void OnDisable()
        {
            CanvasRenderer cr = canvasRenderer;
            if (cr != null) cr.Clear();
            base.OnDisable();
        }
        protected override void OnRectTransformDimensionsChange() => SetVerticesDirty();

        internal void Rebuild()
        {
            if (m_MaterialDirty) { m_MaterialDirty = false; UpdateMaterial(); }
            if (!m_VertsDirty) return;
            m_VertsDirty = false;
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (IMeshModifier m in GetComponents<IMeshModifier>())
                    if (!(m is Behaviour b) || b.isActiveAndEnabled) m.ModifyMesh(vh);
                if (m_Mesh == null) m_Mesh = new Mesh { name = "UI mesh" };
                vh.FillMesh(m_Mesh);
            }
            canvasRenderer.SetMesh(m_Mesh);
        }

        protected virtual void UpdateMaterial()
        {
            // The material is handed over as is, since this stub applies no IMaterialModifier.
            // Unity instead passes materialForRendering, the material after each modifier on the
            // object has changed it.
            if (IsActive()) canvasRenderer.SetMaterial(material, mainTexture);
        }

        /// <summary>The base graphic fills its rectangle with its colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            AddQuad(vh, r.min, r.max, color, Vector2.zero, Vector2.one);
        }

        internal static void AddQuad(VertexHelper vh, Vector2 min, Vector2 max, Color32 color, Vector2 uvMin, Vector2 uvMax)
        {
            int start = vh.currentVertCount;
            vh.AddVert(new Vector3(min.x, min.y), color, new Vector2(uvMin.x, uvMin.y));
            vh.AddVert(new Vector3(min.x, max.y), color, new Vector2(uvMin.x, uvMax.y));
            vh.AddVert(new Vector3(max.x, max.y), color, new Vector2(uvMax.x, uvMax.y));
            vh.AddVert(new Vector3(max.x, min.y), color, new Vector2(uvMax.x, uvMin.y));
            vh.AddTriangle(start, start + 1, start + 2);
            vh.AddTriangle(start + 2, start + 3, start);
        }

        /// <summary>Fades the renderer's alpha to the target over duration seconds, a step each frame.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // This stub fades the renderer's alpha through SetAlpha and GetAlpha, whereas Unity's
            // CrossFadeAlpha tweens the alpha of the renderer's colour through GetColor and
            // SetColor.
            if (m_Fade != null) StopCoroutine(m_Fade);
            m_Fade = null;
            CanvasRenderer cr = canvasRenderer;
            if (cr == null) return;
            if (duration <= 0 || !isActiveAndEnabled) cr.SetAlpha(alpha);
            else m_Fade = StartCoroutine(Fade(cr, cr.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(CanvasRenderer cr, float from, float to, float duration, bool unscaled)
        {
            for (float t = 0; t < duration;)
            {
                yield return null;
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetAlpha(Mathf.Lerp(from, to, t / duration));
            }
            m_Fade = null;
        }
    }

    /// <summary>A graphic a Mask may clip; nothing is clipped here.</summary>
    public abstract class MaskableGraphic : Graphic { }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    /// <summary>Changes the mesh of the graphic on its object after the graphic has built it.</summary>
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        [NonSerialized] Graphic m_Graphic;

        protected Graphic graphic
        {
            get
            {
                if (m_Graphic == null) m_Graphic = GetComponent<Graphic>();
                return m_Graphic;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }
        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
