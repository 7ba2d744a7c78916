/*
 * Places a stationary tile-map object on the grid and draws its editor debug overlay. Flipping
 * mirrors the transform and also changes visit-point lookup and claim and particle offsets. A
 * per-cell flag array, sized from Size, marks cells, and bit 4 is drawn as an obstacle. SnapToGrid
 * sets GridPosition, moves the object to the tile centre and writes a sorting height into local Y.
 * OnStart(CTerrain) must run before Grid returns anything, and the sprite colour is captured at
 * OnInit or when Sprite is set so a temporary colour can be undone.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CVisualStationary : CVisual
{	
	public static readonly float MaxYValue = 1000.0f;
	
	[SerializeField]
	protected tk2dSprite m_Sprite;
	#region Color highlighting
	public bool Flipped
	{
		get { return m_bFlipped; }
		// Mirroring uses the absolute X scale with a sign, so setting the same value twice leaves
		// the scale unchanged instead of flipping it back.
		set
		{
			m_bFlipped = value;
			if (m_bFlipped)
			{
				transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z );
			}
			else
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
			}
		}
	}
	
	public void Flip()
	{
		Flipped = !Flipped;
	}
	
	/// <summary>
	/// Temporary color but one your restore.
	/// </summary>
	/// <param name="_color">_color.</param>
	public void SetTemporaryColor(Color _color)
	{
		// Only the sprite colour changes; the colour saved by StorePreviousColor stays as it is,
		// so ResetTemporaryColor can restore it.
		m_Sprite.color = _color;
	}
	
	/// <summary>
	/// Resets the color. But only if a previous color has been stored first
	/// </summary>
	public void ResetTemporaryColor()
	{
		// If no colour was ever stored (no sprite at OnInit or Sprite set), this does nothing.
		if (m_cHighlightedColor.HasValue)
		{
			m_Sprite.color = m_cHighlightedColor.Value;
		}
	}
	
	private Color? m_cHighlightedColor;
	
	private void StorePreviousColor()
	{	
		if (m_Sprite != null)
		{
			m_cHighlightedColor = m_Sprite.color;
		}
	}
	#endregion
	
	#region VisitPoints
	[SerializeField]
	protected UnityEngine.Vector2[] m_visitPoints = new UnityEngine.Vector2[0];
	public UnityEngine.Vector2[] visitPoints { get { return m_visitPoints; } set { m_visitPoints = value; } }
	
	public CEntityStationary stationary { get { return m_entity as CEntityStationary; } }
	
	protected bool m_bRegistered = false;
	protected CTerrain m_Terrain = null;
	public CGrid Grid
	{
		get { return m_Terrain!= null ? m_Terrain.Grid : null; }
	}
	
	[SerializeField]
	protected int[] m_GridFlags = new int[0];
	public int[] GridFlags
	{
		get
		{
			// The array is allocated lazily from the ceiled size. For example, Size (2.5, 2) gives
			// 3 * 2 = 6 cells.
			if (m_GridFlags.Length == 0)
			{
				m_GridFlags = new int[ Mathf.CeilToInt(Size.x) * Mathf.CeilToInt(Size.y) ];
			}
			return m_GridFlags;
		}
		set
		{
			m_GridFlags = value;
		}
	}
	
	public int GetGridFlags(int _x, int _y)
	{
		// Row-major lookup that reads the field directly, so it does not trigger the lazy
		// allocation. For example, with Size.x 2.5 the row width is 3, and cell (1, 1) is index 4.
		return m_GridFlags[_y * Mathf.CeilToInt(Size.x) + _x];
	}

	public int GetNumVisitPoints()
	{
		return m_visitPoints.Length;
	}
	
	public SGridPos GetVisitPoint(int _idx)
	{
		Vector2 visitPoint = m_visitPoints[_idx];
		bool flipped = false;
		// Without a stationary entity, the point is treated as unflipped.
		if (stationary != null) flipped = stationary.Flipped;
		
		return GetVisitPoint(_idx, GridPosition, flipped);
	}
	
	public SGridPos GetVisitPoint(int _idx, SGridPos _gridPos, bool _flipped)
	{
		Vector2 visitPoint = m_visitPoints[_idx];
		
		// A flipped object swaps the point's axes instead of negating them. For example, visit
		// point (2, 0) becomes (0, 2) before it is offset from the grid position.
		if (_flipped == true)
		{
			Vector2 temp = visitPoint;
			
			visitPoint.x = temp.y;
			visitPoint.y = temp.x;
		}
		
		return _gridPos.GetRelativePosition(visitPoint);
	}
	#endregion
	
	#region Visitors

	[SerializeField]
	private int m_NumVisitors;
	
	public int NumVisitors
	{
		get { return m_NumVisitors; }
		set { m_NumVisitors = value; }
	}

	#endregion
	
	public virtual CEntity Create()
	{
		return null;
	}
	public tk2dSprite Sprite
	{
		get { return m_Sprite; }
		set
		{
			m_Sprite = value;
			StorePreviousColor ();
		}
	}
	
	[SerializeField]
	protected Vector2 m_Size;
	public Vector2 Size
	{
		get { return m_Size; }
		set {
			if (m_Size != value)
			{
				// Any size change throws away all existing flags and replaces them with zeros for
				// the new ceiled footprint.
				m_GridFlags = new int[Mathf.CeilToInt(value.x) * Mathf.CeilToInt(value.y)];
			}
			m_Size = value;
		}
	}
	
	protected bool m_bDimensionsValid;
	protected ObjectDimensions m_ObjectDimensions = ObjectDimensions.zero;
	
	bool m_bFloorCenterPositionValid = false;
	Vector3 m_Position;
	
	public override Vector3 GetFloorCenterPosition()
	{
		// Computed once and then cached in m_Position, so later calls return the first result.
		if (m_bFloorCenterPositionValid == false)
		{
			tk2dTileMap tileMap = CTerrain.TileMap;
			Vector3 tileSize = tileMap.data.tileSize;
			Vector3 dx = tileMap.TileXDelta;
			Vector3 dy = tileMap.TileYDelta;
			
			m_Position = GetModelRoot().transform.position;
			
			//Position must be corrected: It should point towards the bottom left of the left tile
			//in the edit mode the tile's center position is directly on that tile
			m_Position -= ((dx) * 0.5f +  (dy) * 0.5f);
			// Together with the half-tile correction above, this moves the point to the footprint
			// centre. For Size (2, 2), the net shift is 0.5 dx + 0.5 dy.
			m_Position += ((Size.x / 2) * dx + (Size.y / 2) * dy); //Snap to the position relative to the size
			
			m_bFloorCenterPositionValid = true;
		}
		return m_Position;
	}
	
	private bool m_bFlipped;
	
	public override UnityEngine.Vector3 GetClaimPosition()
	{
		Vector3 result = GetModelRoot().transform.position + m_vOffsetClaim;
		// When flipped, the X offset is mirrored around the model root, and Y and Z keep the
		// unflipped offset.
		if (m_bFlipped) result.x = GetModelRoot().transform.position.x - m_vOffsetClaim.x;
		return result;
	}
	
	public override UnityEngine.Vector3 GetParticlePosition()
	{
		Vector3 result = GetModelRoot().transform.position + m_vOffsetParticle;
		if (m_bFlipped) result.x = GetModelRoot().transform.position.x - m_vOffsetParticle.x;
		return result;
	
	}
	
	protected void Start()
	{
	}
	public void UpdatePosition(Vector3 _position)
	{
		SnapToGrid(_position);
	}
	
	public void SnapToGrid(Vector3 _objectWorldPosition)
	{	
		tk2dTileMap t_TileMap = CTerrain.TileMap;
	
		int gridPosX;
		int gridPosY;
		// Positions that fall outside the tile map are ignored, and the object stays where it was.
		if (t_TileMap.GetTileAtPosition(_objectWorldPosition, out gridPosX, out gridPosY)) // Make sure the objectWorldpos is part of the grid first
		{
			SnapToGrid(t_TileMap,new SGridPos(gridPosX,gridPosY));
		}
	}

	public void SnapToGrid(tk2dTileMap _tileMap, SGridPos _gridPos)
	{
		GridPosition = _gridPos; // This distorts the Size if flipped but is neccessary to get actual
								 // size if flipped (see  Stack Entity)
		
		Vector3 pos =           _tileMap.GetTileCenterPosition(_gridPos.x, _gridPos.y);
		
		float offset = 0.0f;
		
		// This moves to the footprint's top row at (0, Size.y - 1) relative to the grid position,
		// which is the row used for depth sorting.
		_gridPos = _gridPos.GetRelativePosition(new Vector2(offset, (int)(Size.y-1)));
		
		Vector3 topPosition    = _tileMap.GetTileCenterPosition(_gridPos.x, _gridPos.y); // Top corner depending on Size and flipping
		Vector3 lastGridCenter = _tileMap.GetTileCenterPosition(_tileMap.width-1, _tileMap.height-1);
		
		// This is the top row's depth as a fraction of the last tile's depth.
		float smooth = (float)topPosition.z / (float)lastGridCenter.z;
		
		pos.y = transform.position.y;
		transform.position = pos;
		Vector3 posLocal = transform.localPosition;
		// A larger depth ratio gives a smaller local Y. For example, smooth 0.25 gives 0.75 * 1000
		// + 1000 = 1750, so objects further back sort differently from ones in front.
		posLocal.y = (1.0f - smooth) * MaxYValue +1000.0f; // HACK for Sorting
		transform.localPosition = posLocal;
	}
	
	virtual public void OnStart()
	{
		
	}
	
	#region CVisual Overrides
	public override void OnInit()
	{
		base.OnInit();
		StorePreviousColor ();
	}
	#endregion

	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public void OnStart(CTerrain _Terrain)
	{
		// The terrain must be stored here before the Grid property can return anything other than
		// null.
		m_Terrain = _Terrain;
		
		OnStart();
	}
	
	virtual public void OnGridChanged()
	{
	}
	
	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		
		tk2dTileMap tileMap = CTerrain.TileMap;
		Vector3 tileSize = tileMap.data.tileSize;
		
		Vector3 dx = tileMap.TileXDelta * Size.x;
		Vector3 dy = tileMap.TileYDelta * Size.y;
			
		Vector3[] points = new Vector3[4];
		// Corners are lifted by tileSize.y on Z, so the outline spans Size tiles along each tile
		// axis from the grid position.
		points[0] = tileMap.GetTileCenterPosition(GridPosition.x, GridPosition.y) + new Vector3(0.0f, 0.0f, tileSize.y);
		points[1] = points[0] + dx;
		points[2] = points[0] + dx + dy;
		points[3] = points[0] + dy;
	
		Gizmos.DrawLine(points[0], points[1]);
		Gizmos.DrawLine(points[1], points[2]);
		Gizmos.DrawLine(points[2], points[3]);
		Gizmos.DrawLine(points[3], points[0]);
		Gizmos.DrawSphere(transform.position + m_vOffsetClaim,30.0f);
		
		Color oldColor = Gizmos.color;
		
		Color[] grid = new Color[2] { Color.red, Color.green };
		
		for (int i = 0; i < grid.Length; ++i)
		{
			grid[i].a = 0.3f;
		}
		
		for (int x = 0; x < Size.x; ++x)
		{
			for (int y = 0; y < Size.y; ++y)
			{
				// NOTE: Very important to have SGridPos == relativePosition at all times
				SGridPos relativePosition = GridPosition.GetRelativePosition(new UnityEngine.Vector2(x, y));
				int type =  GetGridFlags(x, y);
				
				// Only cells whose flag has bit value 4 set are drawn, in green.
				if ((type & 4) > 0) // Obstacle
				{	
					segment(relativePosition, Color.green,0);
				}
			}
		}
		
		
		for (int i = 0; i < GetNumVisitPoints(); ++i)
		{
			// Visit points are drawn in yellow using the same flip handling as gameplay lookups.
			SGridPos pos = GetVisitPoint(i);
			
			segment (pos, Color.yellow,0);
			
		}
	}
	
	void segment (SGridPos a ,Color b, int c)
	{		
		tk2dTileMap t_tileMap = CTerrain.TileMap;
		
		Vector3 tileSize = t_tileMap.data.tileSize;
		
		Vector3[] points = new Vector3[4];
		// This outlines a single tile with the same Z lift as the footprint. The colour set here
		// stays in Gizmos.color after the call returns.
		points[0] = t_tileMap.GetTileCenterPosition(a.x, a.y) + new Vector3(0.0f, 0.0f,tileSize.y);
		points[1] = points[0] + t_tileMap.TileXDelta;
		points[2] = points[0] + t_tileMap.TileXDelta + t_tileMap.TileYDelta;
		points[3] = points[0] + t_tileMap.TileYDelta;
		Gizmos.color = b;
		
		Gizmos.DrawLine(points[0],points[1]);
		Gizmos.DrawLine(points[1],points[2]);
		Gizmos.DrawLine(points[2],points[3]);
		Gizmos.DrawLine(points[3],points[0]);
	}
}
