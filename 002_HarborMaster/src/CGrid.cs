using System.Collections.Generic;

using System.IO;
using UnityEngine;
using HarborMaster;

/// <summary>
/// CGrid manages walkable areas of the harbor anchorage. 
/// This class is a wrapper for the tilemap from Unity 2D toolkit.
/// It supplies additional helper methods and enumerations for flagging the walkable areas and the underlying landscape.
/// Furthermore, it manages the position of entities on the grid.
/// CGrid is tightly coupled with CPathFinder and heavily used for the gameplay of Harbor Master.
/// </summary>
public class CGrid
{
    public const int HARBOR_ENTRANCE_GRID_Y = 114;
    /// <summary>
    /// The expansion level bits start at bit 10, leaving bits 0 to 9 for the terrain and occupancy
    /// flags.
    /// </summary>
    public const int FIRST_GRID_FLAG_IDX = 10;
    public const int NUM_GRID_FLAGS = 12;

    private tk2dTileMap                 m_TileMap;
    private EMapFlags[,]                m_MapFlags;
    private CEntity[,]                  m_EntityGrid;
    private List<CEntityStationary>[ , ] m_MapVisitPoints;
    private Matrix4x4                    m_LocalToWorldMatrix;

    public bool DrawGrid;
    public bool DrawEntityGrid = true;
    public bool DrawGridDebugLines;

    #region propeties


    /// <summary>
    /// This enum is set for each map position according to the underlying landscape.
    /// It is used to restrict placement of buildings, boats and fish to certain areas.
    /// </summary>
    [System.FlagsAttribute]
    public enum EMapFlags
    {
        None = 0,
        Land = 1 << 0,
        Water = 1 << 1,
        AlwaysWalkable = 1 << 2,
        Building = 1 << 3,
        Ship = 1 << 4,
        PlacementRestriction = 1 << 5,
        GridLevel1 = 1 << (FIRST_GRID_FLAG_IDX+0),
        GridLevel2 = 1 << (FIRST_GRID_FLAG_IDX+1),
        GridLevel3 = 1 << (FIRST_GRID_FLAG_IDX+2),
        GridLevel4 = 1 << (FIRST_GRID_FLAG_IDX+3),
        GridLevel5 = 1 << (FIRST_GRID_FLAG_IDX+4),
        GridLevel6 = 1 << (FIRST_GRID_FLAG_IDX+5),
        GridLevel7 = 1 << (FIRST_GRID_FLAG_IDX+6),
        GridLevel8 = 1 << (FIRST_GRID_FLAG_IDX+7),
        GridLevel9 = 1 << (FIRST_GRID_FLAG_IDX+8),
        GridLevel10 = 1 << (FIRST_GRID_FLAG_IDX+9),
        GridLevel11 = 1 << (FIRST_GRID_FLAG_IDX+10),
        GridLevel12 = 1 << (FIRST_GRID_FLAG_IDX+11),


    }

    /// <summary>
    /// All twelve expansion level bits, 10 through 21; used to keep, save and compare only the
    /// level part of a tile's flags.
    /// </summary>
    public static EMapFlags GridLevelMask
    {
        get  
        { 
            return EMapFlags.GridLevel1 | 
                   EMapFlags.GridLevel2 | 
                   EMapFlags.GridLevel3 | 
                   EMapFlags.GridLevel4 |
                   EMapFlags.GridLevel5 |
                   EMapFlags.GridLevel6 |
                   EMapFlags.GridLevel7 |
                   EMapFlags.GridLevel8 |
                   EMapFlags.GridLevel9 |
                   EMapFlags.GridLevel10 |
                   EMapFlags.GridLevel11 |
                   EMapFlags.GridLevel12;
        }
    }
    /// <summary>
    /// Width of the map   
    /// </summary>
    public int Width 
    { 
        get { return m_TileMap.width; }
    }
    /// <summary>
    /// Height of the map
    /// </summary>
    public int Height 
    { 
        get { return m_TileMap.height; }
    }
    /// <summary>
    /// 2D array of map flags for each grid position.
    /// </summary>
    public EMapFlags[,] Grid 
    { 
        get { return m_MapFlags; }
    }
    /// <summary>
    /// 2D array of entities for each grid position.
    /// </summary>
    public CEntity[,] EntityGrid 
    { 
        get { return m_EntityGrid; }
    }
    /// <summary>
    /// The 2D Unity Toolkit TileMap object
    /// </summary>
    public tk2dTileMap TileMap 
    { 
        get { return m_TileMap; }
        set { m_TileMap = value; }
    }
    #endregion
    #region constructors

    /// <summary>
    /// Constructor. Creates the grid with the flags (on uninitalized environment data)
    /// </summary>
    public CGrid(tk2dTileMap _TileMap)
    {
        m_TileMap               = _TileMap;
        m_LocalToWorldMatrix    = _TileMap.transform.localToWorldMatrix;

        // create grid
        m_MapFlags = new EMapFlags[_TileMap.width, _TileMap.height];
        m_EntityGrid = new CEntity[_TileMap.width, _TileMap.height];
        m_MapVisitPoints = new List<CEntityStationary>[_TileMap.width, _TileMap.height];

        CDralaviaDebug.Log("Width:" + _TileMap.width + " Height:" + _TileMap.height);

        // Clear also builds Land and Water from the tile data, so the grid is usable straight
        // after construction.
        Clear();
    }
    #endregion
    #region methods

    /// <summary>
    /// Clear the placement restrictions, e.g. at level start when placement restrictions are set.
    /// </summary>
    public void ClearPlacementRestrictions()
    {
        for (int y = 0; y < m_TileMap.height; y++)
        {
            for (int x = 0; x < m_TileMap.width; x++)
            {
                // Only the restriction bit is cleared; all other flags stay as they are.
                m_MapFlags[x, y] &= ~EMapFlags.PlacementRestriction;
            }
        }
    }

    /// <summary>
    /// Clears all flags from the grid and builds a clean grid from the underlying tile data. 
    /// </summary>
    public void Clear()
    {
        for (int y = 0; y < m_TileMap.height; y++)
        {
            for (int x = 0; x < m_TileMap.width; x++)
            {

                //land or water
                EMapFlags current = m_MapFlags[x, y] & GridLevelMask;
                // Layer 0 is read. A tile with bit 0 of its int value set counts as land; a
                // present tile without that bit gets neither Land nor Water, and an empty tile is
                // water.
                tk2dRuntime.TileMap.TileInfo tileInfo = m_TileMap.GetTileInfoAtPosition(0,x, y);
                if (tileInfo != null)
                {
                    if ((tileInfo.intVal & 0x1) != 0)
                    {
                        current |= EMapFlags.Land;
                    }
                }
                else
                {
                    current |= EMapFlags.Water;
                }

                // set flags
                m_MapFlags[x, y] = current;
                m_EntityGrid[x, y] = null;
            }
        }
    }
    #region testing methods

    /// <summary>
    /// Returns true if any of the flags is set at the given grid position.
    /// </summary>
    public bool IsAnyFlagSet(int _X, int _Y, int _mapFlagsMask)
    {
        if (_X < 0 ||  _Y < 0 || _X >= m_TileMap.width || _Y >= m_TileMap.height)
        {
            return false;
        }

        // The mask may combine several flags; any one of them present is enough. The cast to int
        // lets callers pass a raw bit set as read from the visual data.
        return ((int)m_MapFlags[_X, _Y] & _mapFlagsMask) > 0; //& has lower precedence
    }

    /// <summary>
    /// Returns true if the given flag is set at the given grid position.
    /// </summary>
    public bool IsFlagSet(int _X, int _Y, EMapFlags aFlag)
    {
        if (_X < 0 ||  _Y < 0 || _X >= m_TileMap.width || _Y >= m_TileMap.height)
        {
            return false;
        }

        return m_MapFlags[_X, _Y].HasFlag(aFlag);
    }

    /// <summary>
    /// Returns true if there's water at the given grid position.
    /// </summary>
    public bool IsWater(int _X, int _Y)
    {
        if (_X < 0 ||  _Y < 0 || _X >= m_TileMap.width || _Y >= m_TileMap.height)
        {
            return false;
        }

        return m_MapFlags[_X, _Y].HasFlag(EMapFlags.Water);
    }

    /// <summary>
    /// Returns true if there's land at the give grid position.
    /// </summary>
    public bool IsLand(int _X, int _Y)
    {
        if (_X < 0 ||  _Y < 0 || _X >= m_TileMap.width || _Y >= m_TileMap.height)
        {
            return false;
        }

        return ((m_MapFlags[_X, _Y] & EMapFlags.Land) != 0);
    }

    /// <summary>
    /// Returns true if there's land at the given grid position and the land is not occupied already.
    /// </summary>
    public bool IsLandAndFree(int _X, int _Y)
    {
        if (_X < 0 ||  _Y < 0 || _X >= m_TileMap.width || _Y >= m_TileMap.height)
        {
            return false;
        }

        // Free land means Land without Building. AlwaysWalkable overrides both, so such a tile
        // counts as free even when it is water or built over.
        return ((m_MapFlags[_X, _Y] & (EMapFlags.Land | EMapFlags.Building)) == EMapFlags.Land) || ((m_MapFlags[_X, _Y] & EMapFlags.AlwaysWalkable) !=0);
    }

    /// <summary>
    /// Returns true if there's water at the given grid position and no entity on it.
    /// </summary>
    public bool IsWaterAndFree(int _X, int _Y)
    {
        if (_X < 0 ||  _Y < 0 || _X >= m_TileMap.width || _Y >= m_TileMap.height)
        {
            return false;
        }

        // Same rule as for land, with Water instead: Building blocks unless the tile is also
        // AlwaysWalkable. Ship and entity occupancy are not checked here.
        return ((m_MapFlags[_X, _Y] & (EMapFlags.Water | EMapFlags.Building)) == EMapFlags.Water) || ((m_MapFlags[_X, _Y] & EMapFlags.AlwaysWalkable) !=0);
    }

    #endregion
    #region visit points

    /// <summary>
    /// Visit point lists are created lazily, one per tile, and a stationary is stored at most once
    /// per tile. There is no bounds check, so the coordinates must lie on the map.
    /// </summary>
    public void RegisterVisitPoint(int _X, int _Y, CEntityStationary _stationary)
    {
        if(m_MapVisitPoints[_X, _Y] == null)
        {
            m_MapVisitPoints[_X, _Y] = new List<CEntityStationary>();
        }
        if(!m_MapVisitPoints[_X, _Y].Contains(_stationary))
        {
            m_MapVisitPoints[_X, _Y].Add(_stationary);
        }
    }
    public void UnregisterVisitPoint(int _X, int _Y, CEntityStationary _stationary)
    {
        if(_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height )
        {
            return;
        }
        if(m_MapVisitPoints[_X, _Y] != null)
        {
            // Removing a point that was never registered only logs an error; the grid is left
            // unchanged.
            bool removed = m_MapVisitPoints[_X, _Y].Remove(_stationary);

            if ( !removed ) {
                CDralaviaDebug.LogError("There was no visitpoint of stationary " + _stationary.uid + " at " + _X + "|" + _Y);
            }
        }
        else
        {
            CDralaviaDebug.LogError("There was no visitpoint at all at " + _X + "|" + _Y);
        }
    }
    /// <summary>
    /// True when some stationary other than the given one has a visit point on this tile, so an
    /// entity never blocks itself through its own visit points.
    /// </summary>
    public bool IsAnyForeignVisitPointAt(int _X, int _Y, CEntityStationary _stationary)
    {
        if(_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height )
        {
            return false;
        }
        if(m_MapVisitPoints[_X, _Y] != null)
        {
            for(int i=0; i<m_MapVisitPoints[_X, _Y].Count; ++i)
            {
                if(m_MapVisitPoints[_X, _Y][i] != _stationary)
                {
                    return true;
                }
            }
        }
        return false;
    }
#endregion

    /// <summary>
    /// Checks if the building is within the placement restrictions.
    /// </summary>
    public bool IsEntityWithinPlacementRestrictions(SGridPos _GridPos, CEntityStationary _Entity, bool _flipped)
    {
        // object is within the given bounds and does intersect with its surface
        for(int i = 0; i < (int)_Entity.Size.x; ++i)
        {
            for(int j = 0; j < (int)_Entity.Size.y; ++j)
            {
                // find out where we are actually testing
                SGridPos test = new SGridPos(i, j);
                if (_flipped)
                {
                    int swap = test.y;
                    test.y = test.x;
                    test.x = swap;
                }

                // get relative position on grid system
                SGridPos grid = _GridPos.GetRelativePosition(test.x, test.y);

                // test if there is an entity on that grid postion
                if (!IsFlagSet(grid.x, grid.y, EMapFlags.PlacementRestriction))
                {
                    CDralaviaDebug.LogWarning("Not within placement restrictions: " + grid);
                    return( false  );
                }
            }
        }

        return( true );
    }
    /// <summary>
    /// Checks if the given entity can be placed at that position.
    /// </summary>
    public bool IsEntityPlaceable(SGridPos _GridPos, CEntityStationary _Entity, bool _flipped, bool _ignoreExpansionFlags)
    {
        // object is within the given bounds and does intersect with its surface
        for(int i = 0; i < (int)_Entity.Size.x; ++i)
        {
            for(int j = 0; j < (int)_Entity.Size.y; ++j)
            {
                // find out where we are actually testing
                SGridPos test = new SGridPos(i, j);
                if (_flipped)
                {
                    int swap = test.y;
                    test.y = test.x;
                    test.x = swap;
                }

                // get relative position on grid system
                SGridPos grid = _GridPos.GetRelativePosition(test.x, test.y);

                // check if out of bounds
                if (grid.x >= Width || grid.y >= Height || grid.x < 0 || grid.y < 0)
                {
                    CDralaviaDebug.LogWarning("Out of bounds: " + grid);
                    return( false );
                }

                // test if there is an entity on that grid postion
                if (m_EntityGrid[grid.x, grid.y] != null && m_EntityGrid[grid.x, grid.y] != _Entity)
                {
                    CDralaviaDebug.LogWarning("Blocked by another entity: " + grid);
                    return( false );
                }

                //both tests in one 
                if ( !_ignoreExpansionFlags && !IsInBuildableArea(new SGridPos(grid.x, grid.y)))
                {
                    CDralaviaDebug.LogWarning("Not in buildable area: " + grid);
                    return( false );
                }

                // reverse test: Did not Hit tile flags
                int flags = _Entity.VisualStationary.GetGridFlags(i, j);
                // AlwaysWalkable is stripped from the required ground flags, since it says nothing
                // about land or water; it is read again below to decide whether foreign visit
                // points may share the cell.
                flags &= ~(int)EMapFlags.AlwaysWalkable;

                //if _entity has no flags set (in a normal case it's always land or water, except it's always_walkable)
                // set it to land, which is the default behaviour
                if (flags == 0)
                {
                    flags = (int)EMapFlags.Land;
                }

                if ( !IsAnyFlagSet(grid.x, grid.y, flags) )
                {
                    CDralaviaDebug.LogWarning("Not the correct ground flag at position: " + grid);
                    return( false );
                }

                bool isWalkable = (_Entity.VisualStationary.GetGridFlags(i, j) & (int)EMapFlags.AlwaysWalkable) > 0;
                if ( !isWalkable &&  IsAnyForeignVisitPointAt(grid.x, grid.y, _Entity ) )
                {
                    CDralaviaDebug.LogWarning("There is a visit point blocking that position: " + grid);
                    return( false );
                }
            }
        }

        // check visit points
        for (int i = 0; i < _Entity.VisualStationary.GetNumVisitPoints(); i++)
        {
            // Visit points have no bounds check here; IsFlagSet returns false outside the map, so
            // an off-map visit point is rejected before the entity grid is indexed.
            SGridPos vp = _Entity.VisualStationary.GetVisitPoint(i, _GridPos, _flipped);

            if (!IsFlagSet(vp.x, vp.y, EMapFlags.Water))
            {
                CDralaviaDebug.LogWarning("One of my visit points is not on water: " + vp);
                return( false );
            }

            // test if there is an entity on that grid postion
            if (m_EntityGrid[vp.x, vp.y] != null && m_EntityGrid[vp.x, vp.y] != ( _Entity))
            {
                CDralaviaDebug.LogWarning("One of my visit points is blocked by another entity: " + vp);
                return( false );
            }
        }

        return( true );
    }

    /// <summary>
    /// Walks from (startX, startY) one step of (stepX, stepY) at a time until a rectangle passes
    /// TestRectangle or the next start would leave the map. A hit replaces bestFoundStartPos only
    /// if it is closer to start by Manhattan distance, or if nothing has been found yet.
    /// </summary>
    private void TestExpansionContextCorners(int buildSizeX, int buildSizeY, int startX, int startY, SGridPos start, EMapFlags requiredFlags, bool ignoreGridFlags, ref SGridPos bestFoundStartPos, int stepX, int stepY) 
	{
		int temp_x, temp_y;
		bool ready = true;
	
		// calculate first coord based on corner
		temp_x = startX;
		temp_y = startY;
		
		SGridPos	test_gridpos = SGridPos.Invalid;
		int			w		= Mathf.RoundToInt(buildSizeX); 
		int 		h1		= Mathf.RoundToInt(buildSizeY);
		int			gridw	= this.Width;
		int			gridh	= this.Height;
		
		// fetch test
		do
		{
			test_gridpos	= new SGridPos(temp_x, temp_y);
			
			ready = TestRectangle(test_gridpos, buildSizeX, buildSizeY, requiredFlags, ignoreGridFlags);
			
			if (ready)
			{
				// check success!
				if (GetManhattanDistance(start, test_gridpos) < GetManhattanDistance(start, bestFoundStartPos) || bestFoundStartPos == SGridPos.Invalid)
				{
					bestFoundStartPos = test_gridpos;	
				}
				break;
			}
			
			temp_x += stepX;
			temp_y += stepY;
			
		} while (ready == false && (temp_y > 0 &&	temp_x > 0 && temp_y + h1 < gridh && temp_x + w < gridw ));	
    }
    /// <summary>
    /// Finds a buildable area of specified width and height near the given start x/y coordinates.
    /// </summary>
    public void FindBuildableArea(int buildSizeX, int buildSizeY, EMapFlags requiredFlags, bool ignoreGridFlags, ref int x, ref int y)
    { 
        SGridPos start              = new SGridPos(x, y);
        SGridPos bestFoundStartPos  = SGridPos.Invalid;

        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos, +1,  0);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos,  0, +1);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos, +1, +1);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos, -1,  0);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos,  0, -1);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos, -1, -1);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos, +1, -1);
        TestExpansionContextCorners( buildSizeX, buildSizeY, x, y, start, requiredFlags, ignoreGridFlags, ref bestFoundStartPos, -1, +1);

        //publish
        x = bestFoundStartPos.x;
        y = bestFoundStartPos.y;
    }

    private static int GetManhattanDistance(SGridPos a, SGridPos b)
    {
        int x               = b.x - a.x;
        int y               = b.y - a.y;
        return System.Math.Abs(x) + System.Math.Abs(y);
    }

    /// <summary>
    /// Is the rectangle on the grid (at given grid position with specified width/height) placeable?
    /// Tests for expansion context and a given flag.
    /// </summary>
    public bool TestRectangle(SGridPos aGridPos, int aTestWidth, int aTestHeight, EMapFlags aTestFlag, bool aIgnoreGridFlags)
    {
        // GetArea fills the list with the tiles of the rectangle; tiles outside the map may be
        // clipped by the tile map, so only the tiles returned are checked.
        List<tk2dTileMap.GridPos> tiles             = new List<tk2dTileMap.GridPos>();
        m_TileMap.GetArea(aGridPos.x, aGridPos.y, aTestWidth, aTestHeight, tiles);

        foreach (tk2dTileMap.GridPos test in tiles)
        {
            int tx   = test.x;   
            int ty   = test.y;

            if (m_EntityGrid[tx, ty] != null)
            {
                //has to be free
                return( false );
            }

            // is there some kind of permanent restriction?
            if (!IsFlagSet(tx, ty, aTestFlag))
            {
                //if not, the position is not placeable (as aTestFlag is the only valid flag)
                return( false );
            }

            if(!IsInBuildableArea(new SGridPos(tx, ty)) && !aIgnoreGridFlags)
            {
                return false;
            }
        }
        return( true );
    }
    /// <summary>
    /// Tests if the given flag position is within the buildable area ( i.e. not all flags are set for the expansion grid level)
    /// </summary>
    public bool IsInBuildableArea(SGridPos _GridPos)
    {
        //get the flag for the expansion level
        EMapFlags gridLevel = (EMapFlags)(1 << (CHarborManager.Instance.GridLevel + FIRST_GRID_FLAG_IDX));

        // A tile with no level bits is never buildable. The compare works on the raw bit values,
        // so with GridLevel 2 the limit is bit 12 (4096): a tile marked GridLevel1 or GridLevel3
        // (1024 or 4096) passes, while a GridLevel4 tile (8192) fails. A tile carrying several
        // level bits is compared by their sum.
        if((m_MapFlags[_GridPos.x, _GridPos.y].ApplyMask(GridLevelMask)) == 0 ||
            (m_MapFlags[_GridPos.x, _GridPos.y].ApplyMask(GridLevelMask)) > gridLevel)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Checks if the given entity can be placed at that position. If yes, it will be removed at it's former position
    /// on the grid and set on the new place.
    /// </summary>
    public bool TryPlaceEntity(SGridPos _GridPos, CEntityStationary _Entity, bool _flipped, bool _ignoreGridFlags)
    {
        // check if entity can be placed there
        if (!IsEntityPlaceable(_GridPos, _Entity, _flipped, _ignoreGridFlags))
        {
            return( false );
        }

        // remove on grid, if intended
        RemoveEntity(_Entity);


        // set new position on grid
        return (_Entity.PlaceOnGrid(this, _GridPos, _flipped));
    }

    /// <summary>
    /// Removes an entity manually from the grid.
    /// </summary>
    public void RemoveEntity(CEntityStationary _Entity)
    {
        _Entity.RemoveFromGrid(this);
    }

    
    /// <summary>
    /// Adds the specified flags to the grid tile at (x,y).
    /// </summary>
    public void AddTileFlag(int _x, int _y, EMapFlags _Flags)
    {
        m_MapFlags[_x, _y] = m_MapFlags[_x, _y] | _Flags;
    }
    /// <summary>
    /// Removes the specified flags to the grid tile at (x,y).
    /// </summary>
    public void RemoveTileFlag(int _x, int _y, EMapFlags _Flags)
    {
        m_MapFlags[_x, _y] = (EMapFlags)(m_MapFlags[_x, _y] & (~_Flags));
    }

    /// <summary>
    /// Returns the entity at the given grid position or null if there's no entity there.
    /// </summary>
    public CEntity GetEntityAtGridPos(SGridPos _gridPos)
    {
        if(m_EntityGrid == null)
        {
            return null;
        }
        return m_EntityGrid[_gridPos.x, _gridPos.y];
    }

    /// <summary>
    /// Returns the tile center local position in world coordinates
    /// </summary>
    public Vector3 GetTileCenterPosition(int x, int y) {
        return m_LocalToWorldMatrix.MultiplyPoint(m_TileMap.GetTileCenterPositionLocal(x, y));
    }
    /// <summary>
    /// Local position in world space
    /// </summary>
    public Vector3 GetTileCenterPosition(SGridPos _GridPos) {
        return m_LocalToWorldMatrix.MultiplyPoint(m_TileMap.GetTileCenterPositionLocal(_GridPos.x, _GridPos.y));
    }

    /// <summary>
    /// Gets the tile position in world space
    /// </summary>
    public Vector3 GetTilePosition(SGridPos _GridPos) {
        return m_LocalToWorldMatrix.MultiplyPoint(m_TileMap.GetTileCenterPositionLocal(_GridPos.x, _GridPos.y));
    }

    /// <summary>
    /// Returns a random harbor entrance at the bottom of the map.
    /// </summary>
    public SGridPos GetRandomHarborEntranceTile()
    {
        // Harbor entrance is at the bottom of the harbor
        SGridPos harborEntrance = new SGridPos(UnityEngine.Random.Range(3, 40), HARBOR_ENTRANCE_GRID_Y);
        return harborEntrance;
    }

    public void DrawGizmo(Color _Color)
    {
        // determine offset
        Vector2 offset      = new Vector2(m_TileMap.data.tileSize.x * m_TileMap.m_SpacingFactor, m_TileMap.data.tileSize.y * m_TileMap.m_SpacingFactor);
        Vector2 halfOffset  = offset * 0.5f;
        // The y half-size is doubled and then everything is halved, so the cross spans half a tile
        // in x and a full tile in y.
        halfOffset.y = halfOffset.y * 2f;
        halfOffset *= 0.5f;
        
        Color oldcolor = Gizmos.color;
        Gizmos.color = _Color;

        for (int y = 0; y < m_TileMap.height; y++)
        {
            for (int x = 0; x < m_TileMap.width; x++)
            {
                // highlight if either not placeable or if from different flag
                if(DrawGridDebugLines)
                {
                    Vector3 tilePos            = GetTileCenterPosition(new SGridPos(x,y));
                    Vector3[] LineOffsetPoints = new Vector3[4];
                    LineOffsetPoints[0] = tilePos + new Vector3(halfOffset.x, 0, halfOffset.y);
                    LineOffsetPoints[1] = tilePos + new Vector3(halfOffset.x, 0, -halfOffset.y);
                    LineOffsetPoints[2] = tilePos + new Vector3(-halfOffset.x, 0, -halfOffset.y);
                    LineOffsetPoints[3] = tilePos + new Vector3(-halfOffset.x, 0, halfOffset.y);
                    if (!(IsLandAndFree(x, y) || IsWater(x, y)))
                    {
                        Gizmos.DrawLine(LineOffsetPoints[0], LineOffsetPoints[2]);
                        Gizmos.DrawLine(LineOffsetPoints[1], LineOffsetPoints[3]);
                    }
                    else
                    {
                        if (IsWater(x, y))
                        {
                            Gizmos.color = new Color(0f, 0f, 1f, 1f);
                            Gizmos.DrawLine(LineOffsetPoints[0], LineOffsetPoints[2]);
                            Gizmos.DrawLine(LineOffsetPoints[1], LineOffsetPoints[3]);
                        }
                        else
                        {
                            Gizmos.color = new Color(1f, 1f, 0f);
                            Gizmos.DrawLine(LineOffsetPoints[0], LineOffsetPoints[2]);
                            Gizmos.DrawLine(LineOffsetPoints[1], LineOffsetPoints[3]);
                        }
                    }

                    if (m_MapFlags[x, y].HasFlag(EMapFlags.Ship))
                    {
                        Gizmos.color = new Color(0f, 1f, 0f);
                        Gizmos.DrawLine(LineOffsetPoints[0], LineOffsetPoints[2]);
                        Gizmos.DrawLine(LineOffsetPoints[1], LineOffsetPoints[3]);
                    }
                }

                // HasFlag with the whole mask needs all twelve level bits set, so the level
                // overlay only shows tiles carrying every level.
                if (DrawGrid && m_MapFlags[x, y].HasFlag(GridLevelMask))
                {
                    Vector3 position = m_TileMap.GetTileCenterPosition(x, y);
                    Vector3 volume = new Vector3(offset.x / 2f, offset.y / 2f, 3f);
                    volume = m_TileMap.transform.TransformDirection(volume);

                    Color color = new Color();
                    int countColors = 0;
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel1))
                    {
                        color += new Color(1f, 0f, 0f, 0.7f);
                        countColors++;

                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel2))
                    {
                        color += new Color(0f, 1f, 0f, 0.7f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel3))
                    {
                        color += new Color(1f, 0f, 1f, 0.7f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel4))
                    {
                        color += new Color(1f, 1f, 0f, 0.7f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel5))
                    {
                        color += new Color(.5f, .5f, .5f, 0.5f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel6))
                    {
                        color += new Color(1f, .5f, .5f, 0.5f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel7))
                    {
                        color += new Color(.5f, 1f, .5f, 0.5f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel8))
                    {
                        color += new Color(1f, .5f, 1f, 0.5f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel9))
                    {
                        color += new Color(1f, 1f, .5f, 0.5f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel10))
                    {
                        color += new Color(.5f, 1f, 1f, 0.5f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel11))
                    {
                        color += new Color(0f, 1f, 1f, 1f);
                        countColors++;
                    }
                    if(m_MapFlags[x, y].HasFlag(EMapFlags.GridLevel12))
                    {
                        color += new Color(1f, 0f, 1f, 1f);
                        countColors++;
                    }
                    // The overlay colour is the mean of the colours of the levels present on the
                    // tile.
                    color /= countColors;
                    Gizmos.color = color;
                    Gizmos.DrawCube(position, volume);
                }

                if(DrawEntityGrid)
                {
                    if (m_EntityGrid[x, y] != null)
                    {
                        Vector3 position = m_TileMap.GetTileCenterPosition(x, y);
                        Gizmos.DrawIcon(position, "Light Gizmo.tiff", false);
                    }
                }
                // Each branch above changes the gizmo colour, so it is reset for every tile and
                // restored after the loop.
                Gizmos.color = _Color;
            }
        }
        Gizmos.color = oldcolor;
    }

    /// <summary>
    /// Writes all map flags that are related to the grid level to a stream.
    /// </summary>
    public void SerializeGridLevelFlags(Stream _stream)
    {
        for (int y = 0; y < m_TileMap.height; y++)
        {
            for (int x = 0; x < m_TileMap.width; x++)
            {
                EMapFlags gridLevelState = m_MapFlags[x, y].ApplyMask(GridLevelMask);
                // One int is written per tile in row-major order (y outer, x inner); the reader
                // must walk the same order on a map of the same size.
                CUtils.WriteToStream(_stream, (int)gridLevelState);
            }
        }
    }

    /// <summary>
    /// Reads all expansion flags from a stream.
    /// </summary>
    public void DeserializeGridLevelFlags(Stream _stream)
    {
        for (int y = 0; y < m_TileMap.height; y++)
        {
            for (int x = 0; x < m_TileMap.width; x++)
            {
                int value = CUtils.ReadFromStreamInt(_stream);
                // Loaded bits are ORed in, so level bits already present stay set; calling Clear
                // first does not drop them, because Clear keeps level bits.
                m_MapFlags[x, y] = (EMapFlags)(m_MapFlags[x, y] | (EMapFlags)value);
            }
        }
    }

    #endregion
}
