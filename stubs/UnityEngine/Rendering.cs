// Stand-in for the Unity engine's renderers (UnityEngine, UnityEngine.Rendering): Renderer with
// its materials, MeshRenderer, SkinnedMeshRenderer, MeshFilter and Gizmos. Nothing is drawn; a
// renderer keeps its materials so that the game's shader and colour changes can be read back.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        readonly HashSet<Material> m_Own = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        /// <summary>
        /// This renderer's own copy of its first material, made on the first read after a material
        /// was given (a new "Standard" one when it has none). Setting it gives the material as is.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) SetFirst(null);
                return Instances()[0];
            }
            set { SetFirst(value); }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials => (Material[])Instances().Clone();

        void SetFirst(Material value)
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            m_Materials[0] = value;
        }

        Material[] Instances()
        {
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material m = m_Materials[i];
                if (m != null && m_Own.Contains(m)) continue;
                m = m == null ? new Material(Shader.Find("Standard")) : new Material(m) { name = m.name + " (Instance)" };
                m_Own.Add(m);
                m_Materials[i] = m;
            }
            return m_Materials;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_SharedMesh;

        /// <summary>Copies the mesh as posed now; with no bones, that is the shared mesh itself.</summary>
        public void BakeMesh(Mesh mesh) => MeshFilter.Copy(m_SharedMesh, mesh);
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_SharedMesh;
        Mesh m_Own;

        public Mesh sharedMesh { get { return m_SharedMesh; } }

        /// <summary>This filter's own copy of its mesh, made on the first read (a new empty mesh when none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_SharedMesh != null && m_SharedMesh == m_Own) return m_Own;
                var copy = new Mesh { name = m_SharedMesh == null ? "" : m_SharedMesh.name + " Instance" };
                Copy(m_SharedMesh, copy);
                return m_SharedMesh = m_Own = copy;
            }
            set { m_SharedMesh = value; }
        }

        internal static void Copy(Mesh from, Mesh to)
        {
            if (from == null) { to.Clear(); return; }
            to.vertices = (Vector3[])from.vertices.Clone();
            to.uv = (Vector2[])from.uv.Clone();
            to.triangles = (int[])from.triangles.Clone();
            to.colors32 = (Color32[])from.colors32.Clone();
        }
    }

    /// <summary>Editor drawing aids: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
