/*
 * An Image whose default material is created from the UI/GrayImage shader the first time material
 * is read. SetGray only switches the vertex color between black and white, so the gray look
 * depends on how that shader uses the color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIExpand
{
    public class GrayImage : Image
    {
        public override Material material
        {
            get
            {
                if (m_Material == null)
                {
                    Shader grayShader = Shader.Find("UI/GrayImage");
                    m_Material = new Material(grayShader);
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

        public void SetGray(bool gray)
        {
            if (gray)
                color = Color.black;
            else
                color = Color.white;
        }
    }
}
