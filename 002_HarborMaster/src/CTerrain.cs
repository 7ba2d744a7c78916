/*
 * Holds the grid built from the scene's tile map and offers pathfinding, random spawn placement
 * and placement restriction zones on it. Init builds the grid, attaches a grid renderer to the
 * tile map's render data and publishes this instance as Current. DeInit clears Current and the
 * cached tile map, so a later scene finds its own. The pathfinding calls hand this grid to the
 * pathfinding manager. Restriction zones flag grid tiles and draw blue highlight rectangles under
 * a shared root object, and they can only be removed all at once.
 */
using HarborMaster;
using System.Collections.Generic;
using UnityEngine;

public partial class CTerrain {
	[SerializeField] private GameObject m_highlightRectangleRoot = null;
	
	private static CTerrain smCurrent = null;
	
	private CGridRenderer m_GridRenderer;
	private static tk2dTileMap m_TileMap;
	private CGrid m_Grid;
	private bool m_activePlacementRestrictions = false;

	public static CTerrain Current { get { return smCurrent; } }

	public CGridRenderer GridRenderer { get { return m_GridRenderer; } }

	public CGrid Grid { 
		get { return m_Grid; }
		set { m_Grid = value; }
	}

	/// <summary>
	/// Found by the object name TileMap on first use and cached in a static field until DeInit.
	/// </summary>
	public static tk2dTileMap TileMap { 
		get {
			if (m_TileMap == null) {
				m_TileMap = GameObject.Find("TileMap").GetComponent<tk2dTileMap>();
				CDralaviaDebug.Assert(m_TileMap != null, "TileMap is missing!");
			}
			return m_TileMap; 
		} 
	}

	/// <summary>
	/// Falls back to the scene object named HighlightRectangles when the serialized reference is
	/// not set.
	/// </summary>
	public GameObject HighlightRectangleRoot {
		get {
			if (m_highlightRectangleRoot == null){
				m_highlightRectangleRoot = GameObject.Find("HighlightRectangles");
				CDralaviaDebug.Assert(m_highlightRectangleRoot != null, "HighlightRectangles is missing!");
			}
			return m_highlightRectangleRoot;
		}
	}

	public void Init() {
		m_Grid = new CGrid(TileMap);

		GameObject go = TileMap.renderData;

		// Reading material on a renderer gives that renderer its own material instance, so the
		// render queue change is made per renderer.
		Renderer[] aRenderers = go.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in aRenderers) {
			r.material.renderQueue = 2990;
		}

		m_GridRenderer = go.AddComponent<CGridRenderer>();
		m_GridRenderer.Init(m_Grid);

		smCurrent = this;
	}

	public void DeInit() {
		m_TileMap = null;
		smCurrent = null;
	}

	#region PATHFINDING

	public List<CRPathNode> Search(CRPathNode _Start, CRPathNode _End) {
		return CRPathfindingManager.Instance.Search(m_Grid, _Start, _End);
	}

	public int SearchAsync(CRPathNode _Start, CRPathNode _End, System.Action<CRPathfindingManager.CPathfindingJob> _Callback) {
		return CRPathfindingManager.Instance.SearchAsync(m_Grid, _Start, _End, _Callback);
	}

	public int SearchAsync(CRPathNode _Start, CRPathNode _End, System.Action<CRPathfindingManager.CPathfindingJob> _Callback, bool _CalcPositions) {
		return CRPathfindingManager.Instance.SearchAsync(m_Grid, _Start, _End, _Callback, _CalcPositions, Vector2.zero);
	}

	#endregion
	/// <summary>
	/// Tries up to 100 random tiles for one that is land inside the buildable area. The grid then
	/// moves that start point, by ref, to a spot with room for the requested size and flag. If the
	/// sampling gives up, SGridPos.Invalid is returned and no area search is made.
	/// </summary>
	public SGridPos FindPosition(CGrid.EMapFlags aRequiredFlag, int aRequiredWidth, int aRequiredHeight) {
		SGridPos gp = new SGridPos(0, 0);
		int numTries = 0;
		do {
			gp = new SGridPos(UnityEngine.Random.Range(0, Current.Grid.Width - 1), UnityEngine.Random.Range(0, Current.Grid.Height - 1));
			++numTries;
			if ( Grid.IsInBuildableArea( gp ) && Grid.IsLand( gp.x, gp.y )) {
				break;
			}
		} while(numTries < 100);

		if (numTries >= 100) {
			CDralaviaDebug.LogWarning("Found no Spawn Position for Excavateable even after 100 tries!");

			return SGridPos.Invalid;
		}

		int x = gp.x;
		int y = gp.y;
		Grid.FindBuildableArea(aRequiredWidth, aRequiredHeight, aRequiredFlag, false, ref x, ref y);

		return new SGridPos(x, y);
	}

	public bool HasActivePlacementRestrictions()
	{
		return m_activePlacementRestrictions;
	}

	/// <summary>
	/// Flags every tile of the rectangle counted from _gridPos: a width of 2 and a height of 3 flag
	/// 6 tiles. The flags stay set until RemoveAllPlacementRestrictions clears all of them.
	/// </summary>
	public void AddPlacementRestrictionRectangle(SGridPos _gridPos, int _width, int _height) {
		m_activePlacementRestrictions = true;

		AddHighlightRect(_gridPos, _width, _height, Color.blue);

		for (int x = 0; x < _width; ++x) {
			for (int y = 0; y < _height; ++y) {
				SGridPos relPos = _gridPos.GetRelativePosition(x, y);
				Grid.AddTileFlag(relPos.x, relPos.y, CGrid.EMapFlags.PlacementRestriction);
			}
		}
	}

	public void RemoveAllPlacementRestrictions() {
		ClearAllHighlightRects();
		Grid.ClearPlacementRestrictions();
		m_activePlacementRestrictions = false;
	}

	public GameObject AddHighlightRect(SGridPos _gridPos, int _width, int _height, Color _color) {
		Material material;
		return AddHighlightRect(_gridPos, _width, _height, _color, out material);
	}

	/// <summary>
	/// Children are gathered first and destroyed in a second loop, so no destroy call runs while
	/// the root's children are being enumerated.
	/// </summary>
	public void ClearAllHighlightRects(){
		Transform child;
		List<GameObject> toDelete = new List<GameObject>();
		foreach (Transform transform in HighlightRectangleRoot.transform){
			child = transform;
			toDelete.Add(child.gameObject);
		}
		foreach (GameObject go in toDelete) {
			GameObject.Destroy (go);
		}

	}
}
