using UnityEngine;

public partial class CTerrain {
	/// <summary>
	/// Draws a flat quad over the _width by _height tiles from _gridPos (along the grid's axes) in
	/// _color, under HighlightRectangleRoot; _material is the quad's own material, so the caller
	/// can recolour it later. ClearAllHighlightRects removes it.
	/// </summary>
	public GameObject AddHighlightRect(SGridPos _gridPos, int _width, int _height, Color _color, out Material _material) {
		tk2dTileMap tileMap = TileMap;
		Vector3 stepX = tileMap.TileXDelta;
		Vector3 stepY = tileMap.TileYDelta;
		// The outer corner of the first tile, half a step back along both axes from its centre.
		Vector3 origin = tileMap.GetTileCenterPosition(_gridPos.x, _gridPos.y) - (stepX + stepY) * 0.5f;

		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			origin,
			origin + stepX * _width,
			origin + stepX * _width + stepY * _height,
			origin + stepY * _height
		};
		mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		GameObject rect = new GameObject("HighlightRect");
		rect.transform.parent = HighlightRectangleRoot.transform;
		rect.AddComponent<MeshFilter>().mesh = mesh;
		_material = new Material(Shader.Find("Transparent/Diffuse"));
		_material.color = _color;
		rect.AddComponent<MeshRenderer>().material = _material;
		return rect;
	}
}
