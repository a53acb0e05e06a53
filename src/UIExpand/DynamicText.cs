/*
 * A Text whose default material is built from the UI/DynamicText shader, and which passes to that
 * shader how far it has moved since its last mesh build. OnPopulateMesh records the anchored
 * position and zeroes the offset. When the rect changes afterwards, the difference is stored and
 * the material is marked dirty, so UpdateMaterial writes it to _offset without a mesh rebuild.
 */
using UnityEngine.UI;
using UnityEngine;


namespace UIExpand
{
    public class DynamicText : Text
    {

        private Vector2 oriPosition;
        private Vector3 offset;

        public Color matColor = Color.white;

        public override Material material
        {
            get
            {
                if (m_Material == null)
                {
                    Shader textShader = Shader.Find("UI/DynamicText");
                    m_Material = new Material(textShader);
                }

                return m_Material != null ? m_Material : defaultMaterial;
            }

            set
            {
                if (m_Material == value)
                    return;

                m_Material = value;
                SetMaterialDirty();
            }
        }

        protected override void UpdateMaterial()
        {
            if (!IsActive())
                return;

            base.UpdateMaterial();
            material.SetVector("_offset", offset);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            offset = rectTransform.anchoredPosition - oriPosition;
            SetMaterialDirty();
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);
            oriPosition = rectTransform.anchoredPosition;
            offset = Vector3.zero;
        }
    }
}
