// Stand-in for the 2D Toolkit (tk2d) plug-in's text mesh and font data (tk2dTextMesh, tk2dFontData),
// with the project's additions (AnchorOffset, TextArea, charsLimited, SetDisplayAnchor). A renderer: it
// holds the text and settings and draws nothing.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	public Material material;
	public float lineHeight;
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public tk2dFontData font;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public int maxChars = 16;
	/// <summary>Whether the text is held to maxChars (a project addition).</summary>
	public bool charsLimited;
	/// <summary>Offset of the text mesh from its transform (a project addition).</summary>
	public Vector3 AnchorOffset;
	/// <summary>Area the text is laid out in (a project addition).</summary>
	public Vector2 TextArea;

	TextAnchor m_DisplayAnchor = TextAnchor.LowerLeft;

	// The plug-in's text mesh requires a MeshFilter and a MeshRenderer on its object.
	protected void Awake()
	{
		if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
		if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}

	/// <summary>Aligns the text inside TextArea (a project addition).</summary>
	public void SetDisplayAnchor(TextAnchor _anchor)
	{
		m_DisplayAnchor = _anchor;
	}

	// Mesh building: nothing is drawn.
	public void Init(bool force) { }
	public void Commit() { }

	/// <summary>
	/// Size of the string's mesh: the longest line at half a line height per character by the line
	/// count, times the scale; y points down, as in the plug-in. Zero without a font.
	/// </summary>
	public Vector2 GetMeshDimensionsForString(string str, bool useScale)
	{
		float lineHeight = font != null ? font.lineHeight : 0.0f;
		string[] lines = (str ?? "").Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, line.Length);
		Vector2 dims = new Vector2(longest * lineHeight * 0.5f, -lines.Length * lineHeight);
		if (useScale)
			dims = new Vector2(dims.x * scale.x, dims.y * scale.y);
		return dims;
	}
}
