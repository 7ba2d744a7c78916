// Stand-in for the 2D Toolkit (tk2d) plug-in's sprites: tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite,
// tk2dAnimatedSprite, tk2dSpriteCollectionData, tk2dSpriteDefinition and tk2dPixelPerfectHelper, with
// the project's own additions (AnchorOffset, Mesh, IsCloned). A renderer: the components hold the
// values set on them and draw nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	/// <summary>Offset of the sprite's mesh from its transform (a project addition).</summary>
	public Vector3 AnchorOffset;
	/// <summary>The mesh the sprite writes to (a project addition).</summary>
	public Mesh Mesh;
	/// <summary>Marks a sprite whose object was cloned (a project addition).</summary>
	public bool IsCloned;

	// The plug-in's sprites require a MeshFilter and a MeshRenderer on their object.
	protected void Awake()
	{
		if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>().mesh = Quad();
		if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}

	// A sprite's mesh is one quad: corners bottom left, bottom right, top left, top right, with their uvs.
	private static Mesh Quad()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 0f) };
		mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		return mesh;
	}

	/// <summary>The sprite's id in its collection; 0 when the name is not there, as in the plug-in.</summary>
	public int GetSpriteIdByName(string name)
	{
		return collection != null ? collection.GetSpriteIdByName(name) : 0;
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	/// <summary>Local bounds of the current sprite definition's quad, scaled; empty without one.</summary>
	public Bounds GetBounds()
	{
		Vector3[] p = null;
		if (collection != null && collection.spriteDefinitions != null && spriteId >= 0 && spriteId < collection.spriteDefinitions.Length && collection.spriteDefinitions[spriteId] != null)
			p = collection.spriteDefinitions[spriteId].positions;
		if (p == null || p.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 min = p[0], max = p[0];
		foreach (Vector3 v in p)
		{
			min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
			max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
		}
		min = new Vector3(min.x * scale.x, min.y * scale.y, min.z * scale.z);
		max = new Vector3(max.x * scale.x, max.y * scale.y, max.z * scale.z);
		return new Bounds((min + max) * 0.5f, new Vector3(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y), Mathf.Abs(max.z - min.z)));
	}

	// Mesh updates: nothing is drawn.
	public void UpdateVertices() { }
	public void UpdateColors() { }
	public void MakePixelPerfect() { }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50.0f, 50.0f);
	public bool legacyMode;
}

public class tk2dAnimatedSprite : tk2dSprite
{
	bool m_Playing;

	/// <summary>No clip is ever played here.</summary>
	public bool Playing { get { return m_Playing; } }
}

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	/// <summary>Corners of the sprite's quad: bottom left, bottom right, top left, top right.</summary>
	public Vector3[] positions = new Vector3[0];
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>Index of the first definition with that name, or 0, as in the plug-in.</summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; ++i)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		}
		return 0;
	}
}

public class tk2dPixelPerfectHelper : MonoBehaviour
{
	public float collectionOrthoSize = 1.0f;
	public float collectionTargetHeight = 640.0f;
	public float targetResolutionHeight = 640.0f;
}
