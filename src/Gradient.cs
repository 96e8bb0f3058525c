/*
 * Recolors a UI graphic's mesh from bottomColor at its lowest vertex to topColor at its highest,
 * blending each vertex by its height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{

	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;

	public Gradient ()
	{
	}

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!IsActive ()) {
			return;
		}
		
		int count = vh.currentVertCount;
		if (count == 0) {
			return;
		}
		List<UIVertex> vertexList = new List<UIVertex> ();
		for (var i = 0; i < count; i++) {
			UIVertex vertex;
			vertex = new UIVertex ();
			vh.PopulateUIVertex (ref vertex, i);
			vertexList.Add (vertex);
		}
		
		float bottomY, topY;
		// Both bounds start at the first vertex, and the loop then widens them.
		bottomY = vertexList [0].position.y;
		topY = vertexList [0].position.y;
		
		for (int j = 1; j < count; j++) {
			float y = vertexList [j].position.y;
			if (y > topY) {
				topY = y;
			} else if (y < bottomY) {
				bottomY = y;
			}
		}
		
		float uiElementHeight = topY - bottomY;
		
		for (var i = 0; i < count; i++) {
			UIVertex vertex = vertexList [i];
			// t is the vertex's fraction of the height: with bottom -50 and top 50, a vertex at 0
			// gets t 0.5, halfway between the two colors.
			Color32 color = Color32.Lerp (bottomColor, topColor, (vertex.position.y - bottomY) / uiElementHeight);
			vertex.color = color;
			vh.SetUIVertex (vertex, i);
		}
	}
}
