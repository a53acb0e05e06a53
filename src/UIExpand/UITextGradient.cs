/*
 * Colours a UI Text's mesh with a vertical gradient: each vertex colour is blended from
 * bottomColor at the lowest vertex to topColor at the highest, replacing the colour the Text
 * produced.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UIExpand
{
	[RequireComponent(typeof(Text))]
	[AddComponentMenu ("UI/Effects/Gradient")]
	public class UITextGradient : BaseMeshEffect {
		public Color32 topColor = Color.white;
		public Color32 bottomColor = Color.black;

		/// <summary>
		/// Copies out every vertex, finds the y range, then writes each vertex back with its
		/// blended colour. An inactive effect or an empty mesh is left unchanged.
		/// </summary>
		public override void ModifyMesh(VertexHelper vh) {
			if (!IsActive()) return;
			var count = vh.currentVertCount;
			if (count == 0)
				return;
			var vertexList = new System.Collections.Generic.List<UIVertex>();
			for (int i = 0; i < count; i++)
            {
                var vertex = new UIVertex();
				vh.PopulateUIVertex(ref vertex, i);
				vertexList.Add(vertex);
			}
            
			float topY = vertexList[0].position.y;
			float bottomY = vertexList[0].position.y;

			for (int i = 1; i < count; i++) {
				float y = vertexList[i].position.y;
				if (y > topY) {
					topY = y;
				}
				else if (y < bottomY) {
					bottomY = y;
				}
			}
            
			float uiElementHeight = topY - bottomY;
			for (int i = 0; i < count; i++) {
				UIVertex uiVertex = vertexList[i];

				// With bottomY 0 and topY 20, a vertex at y 5 gets a quarter of the way toward
				// topColor, alpha included. A flat mesh gives every vertex bottomColor.
				Color32 vertexColor = Color32.Lerp(
					bottomColor,
					topColor,
					uiElementHeight > 0 ? (uiVertex.position.y - bottomY)/uiElementHeight : 0
					);

				uiVertex.color = vertexColor;
				vh.SetUIVertex(uiVertex, i);
			}
		}
	}
}
