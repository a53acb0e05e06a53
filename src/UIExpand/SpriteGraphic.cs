/*
 * Draws a caller-supplied Mesh as a maskable interface element, using tex, the material's texture
 * or plain white. SetMeshAndChange pushes the mesh straight to the CanvasRenderer and also stores
 * it. The next mesh rebuild copies its vertices, UVs and triangles into the VertexHelper, tinted
 * by the graphic's color, and then forgets it. Later rebuilds fall back to the base rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIExpand
{
    [RequireComponent(typeof(RectTransform)), AddComponentMenu("UI/SpriteGraphic", 33)]
    public class SpriteGraphic : MaskableGraphic
    {
        public Texture tex;
        public Vector2 spSize = new Vector2(32, 32);
        Mesh m_mesh = null;
        public int aniLength
        {
            get
            {
                return m_aniLength;
            }
            set
            {
                m_aniLength = value;
                if (material != null)
                {
                }
            }
        }
        int m_aniLength = 1;
        protected override void Awake()
        {
            base.Awake();
            // Turning legacy generation off makes Unity build the mesh through the VertexHelper
            // overload of OnPopulateMesh below.
            useLegacyMeshGeneration = false;
        }
        public override Texture mainTexture
        {
            get
            {
                // Lookup order is the explicit tex, then the material's own texture, then Unity's
                // shared white texture.
                if (tex == null)
                {
                    if (this.material.mainTexture != null)
                        return this.material.mainTexture;
                    return s_WhiteTexture;
                }
                else
                {
                    return tex;
                }
            }
        }

        public void SetMeshAndChange(Mesh _mesh)
        {
            m_mesh = _mesh;
            canvasRenderer.SetMesh(_mesh);
        }
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            if (m_mesh != null)
            {
                // The base rectangle is discarded. The uv array must be at least as long as the
                // vertex array, because uv[i] is read for every vertex.
                vh.Clear();
                for (int i = 0; i < m_mesh.vertices.Length; ++i)
                {
                    vh.AddVert(m_mesh.vertices[i], color, m_mesh.uv[i]);
                }

                for (int i = 0; i < m_mesh.triangles.Length; ++i)
                {
                    // Triangles are read as groups of three indices, so a triangles array of 6
                    // gives two AddTriangle calls, at i = 0 and i = 3.
                    if (i % 3 == 0)
                    {
                        vh.AddTriangle(m_mesh.triangles[i], m_mesh.triangles[i + 1], m_mesh.triangles[i + 2]);
                    }
                }
                // Clearing the stored mesh means it is copied only once; a new SetMeshAndChange is
                // needed to draw it again.
                m_mesh = null;
            }
        }
    }
}
