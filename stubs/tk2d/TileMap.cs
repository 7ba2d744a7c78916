// Stand-in for the 2D Toolkit (tk2d) plug-in's tile map (tk2dTileMap, tk2dTileMapData,
// tk2dRuntime.TileMap.TileInfo), with the project's additions (TileXDelta/TileYDelta,
// GetTileAtScreenPosition, GetArea with GridPos, m_SpacingFactor, GetViewportPositionOfTile,
// GetTileInfoAtPosition). The grid maths is done for real: tiles are laid out in the map's local x/y
// plane from data.tileSize (times m_SpacingFactor) and placed in the world by the map's transform.
// A Rectangular map is a plain grid. An Isometric map is staggered: rows are tileSize.y apart, odd
// rows are shifted right by half a tile, and each tile is a diamond tileSize.x wide and
// 2 * tileSize.y high, so the grid's own axes run along the diamond edges (TileXDelta down-right,
// TileYDelta up-right). The tiles themselves are set with SetTile, as the map asset would hold them.
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	[System.Serializable]
	public class TileInfo
	{
		public int intVal;
	}
}

[System.Serializable]
public class tk2dTileMapData
{
	public enum TileType { Rectangular, Isometric }

	public Vector3 tileSize = Vector3.one;
	public TileType tileType = TileType.Rectangular;
	/// <summary>Data of each tile id, as the tile map editor stores it.</summary>
	public tk2dRuntime.TileMap.TileInfo[] tileInfo = new tk2dRuntime.TileMap.TileInfo[0];
}

public class tk2dTileMap : MonoBehaviour
{
	public struct GridPos
	{
		public int x;
		public int y;
		public GridPos(int _x, int _y) { x = _x; y = _y; }
	}

	public tk2dTileMapData data = new tk2dTileMapData();
	public int width = 128;
	public int height = 128;
	public float m_SpacingFactor = 1.0f;
	/// <summary>The object holding the map's meshes.</summary>
	public GameObject renderData;

	// Tile ids per layer, row by row; -1 is an empty tile.
	[SerializeField]
	List<int[]> m_Layers = new List<int[]>();

	protected void Awake()
	{
		if (renderData == null)
		{
			renderData = new GameObject(name + " Render Data");
			renderData.transform.parent = transform;
		}
	}

	bool IsIsometric { get { return data.tileType == tk2dTileMapData.TileType.Isometric; } }
	float StepX { get { return data.tileSize.x * m_SpacingFactor; } }
	float StepY { get { return data.tileSize.y * m_SpacingFactor; } }

	public int GetTile(int x, int y, int layer)
	{
		if (layer < 0 || layer >= m_Layers.Count || x < 0 || y < 0 || x >= width || y >= height)
			return -1;
		return m_Layers[layer][y * width + x];
	}

	public void SetTile(int x, int y, int layer, int tile)
	{
		if (x < 0 || y < 0 || x >= width || y >= height || layer < 0)
			return;
		while (m_Layers.Count <= layer)
		{
			int[] tiles = new int[width * height];
			for (int i = 0; i < tiles.Length; ++i) tiles[i] = -1;
			m_Layers.Add(tiles);
		}
		m_Layers[layer][y * width + x] = tile;
	}

	/// <summary>Data of the tile at (x, y) on the layer; null for an empty tile or an id without data.</summary>
	public tk2dRuntime.TileMap.TileInfo GetTileInfoAtPosition(int layer, int x, int y)
	{
		int tile = GetTile(x, y, layer);
		if (tile < 0 || data.tileInfo == null || tile >= data.tileInfo.Length)
			return null;
		return data.tileInfo[tile];
	}

	public Vector3 GetTileCenterPositionLocal(int x, int y)
	{
		if (IsIsometric)
			return new Vector3((x + 0.5f + 0.5f * (y & 1)) * StepX, (y + 1) * StepY, 0.0f);
		return new Vector3((x + 0.5f) * StepX, (y + 0.5f) * StepY, 0.0f);
	}

	public Vector3 GetTileCenterPosition(int x, int y)
	{
		return transform.localToWorldMatrix.MultiplyPoint(GetTileCenterPositionLocal(x, y));
	}

	Vector3 LocalToWorldVector(Vector3 v)
	{
		Matrix4x4 m = transform.localToWorldMatrix;
		return m.MultiplyPoint(v) - m.MultiplyPoint(Vector3.zero);
	}

	/// <summary>World step from a tile to its neighbour one along the grid's x axis.</summary>
	public Vector3 TileXDelta
	{
		get { return LocalToWorldVector(IsIsometric ? new Vector3(StepX * 0.5f, -StepY, 0.0f) : new Vector3(StepX, 0.0f, 0.0f)); }
	}

	/// <summary>World step from a tile to its neighbour one along the grid's y axis.</summary>
	public Vector3 TileYDelta
	{
		get { return LocalToWorldVector(IsIsometric ? new Vector3(StepX * 0.5f, StepY, 0.0f) : new Vector3(0.0f, StepY, 0.0f)); }
	}

	/// <summary>The tile reached from (x, y) by i steps along the grid's x axis and j along its y axis.</summary>
	void Offset(int x, int y, int i, int j, out int rx, out int ry)
	{
		if (!IsIsometric)
		{
			rx = x + i;
			ry = y + j;
			return;
		}
		ry = y + j - i;
		rx = (2 * x + (y & 1) + i + j - (ry & 1)) / 2;
	}

	/// <summary>Fills tiles with the w by h tiles from (x, y) along the grid's axes that lie on the map.</summary>
	public void GetArea(int x, int y, int w, int h, List<GridPos> tiles)
	{
		tiles.Clear();
		for (int i = 0; i < w; ++i)
		{
			for (int j = 0; j < h; ++j)
			{
				int tx, ty;
				Offset(x, y, i, j, out tx, out ty);
				if (tx >= 0 && ty >= 0 && tx < width && ty < height)
					tiles.Add(new GridPos(tx, ty));
			}
		}
	}

	/// <summary>The tile under a world position; false when it lies off the map.</summary>
	public bool GetTileAtPosition(Vector3 position, out int x, out int y)
	{
		Vector3 local = transform.InverseTransformPoint(position);
		if (IsIsometric)
		{
			// Coordinates along the diamond edges from the centre of tile (0, 0), rounded to a tile.
			float px = (local.x - StepX * 0.5f) / (StepX * 0.5f);
			float py = (local.y - StepY) / StepY;
			int u = Mathf.FloorToInt((px - py) * 0.5f + 0.5f);
			int v = Mathf.FloorToInt((px + py) * 0.5f + 0.5f);
			y = v - u;
			x = (u + v - (y & 1)) / 2;
		}
		else
		{
			x = Mathf.FloorToInt(local.x / StepX);
			y = Mathf.FloorToInt(local.y / StepY);
		}
		return x >= 0 && y >= 0 && x < width && y < height;
	}

	/// <summary>The tile under a screen position, seen through the camera onto the map's plane.</summary>
	public bool GetTileAtScreenPosition(Camera _camera, Vector3 _screenPos, out int x, out int y)
	{
		Ray ray = _camera.ScreenPointToRay(_screenPos);
		Plane plane = new Plane(LocalToWorldVector(new Vector3(0.0f, 0.0f, 1.0f)), transform.position);
		float distance;
		if (!plane.Raycast(ray, out distance))
		{
			x = -1;
			y = -1;
			return false;
		}
		return GetTileAtPosition(ray.GetPoint(distance), out x, out y);
	}

	public Vector2 GetViewportPositionOfTile(Camera _camera, int x, int y)
	{
		return _camera.WorldToViewportPoint(GetTileCenterPosition(x, y));
	}
}
