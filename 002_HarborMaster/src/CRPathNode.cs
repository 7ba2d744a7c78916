/*
 * Holds the per-cell A* state: grid position, map flags copied from the grid, the f/g/h scores,
 * the parent link and a New/Open/Closed state. GetNeighbors collects candidate cells from a flat
 * node array indexed x*Height+y. CompareTo orders nodes by f, so a min-heap yields the cheapest
 * node first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRPathNode : System.IComparable<CRPathNode>
{
    public SGridPos m_Pos = new SGridPos(-1, -1);
    public CGrid.EMapFlags m_Flags;
    public float m_NodeCostFactor = 1.0f;

    /// <summary>
    /// New means not reached in the current search, Open means queued in the working set, Closed
    /// means already expanded.
    /// </summary>
    public enum State : int { New = 0, Open = 1, Closed = 2 }
    
    public float f, h, g;
    public CRPathNode m_Parent;
    public State MyState;

    public CRPathNode()
    {
    }

    public CRPathNode(SGridPos _Pos)
    {
        m_Pos = _Pos;
    } 

    /// <summary>
    /// True only when the Water flag is set in m_Flags, which the search copies from the grid
    /// before each run.
    /// </summary>
    public bool IsWalkable()
    {
        return (m_Flags & CGrid.EMapFlags.Water) != 0;
    }

    /// <summary>
    /// Eight offsets each, used for non-rectangular tile maps; the table is chosen by whether y is
    /// odd or even.
    /// </summary>
    static readonly SGridPos[] offsetsOdd = new SGridPos[]{
        new SGridPos(0, -1), new SGridPos(0, 1), new SGridPos(0, 2), new SGridPos(0, -2), new SGridPos(-1, 0),
        new SGridPos(1, -1), new SGridPos(1, 1), new SGridPos(1, 0),
    };

    static readonly SGridPos[] offsetsEven = new SGridPos[]{
        new SGridPos(0, 2), new SGridPos(0, 1), new SGridPos(1, 0), new SGridPos(0, -1), new SGridPos(0, -2),
        new SGridPos(-1, -1), new SGridPos(-1, 0), new SGridPos(-1, 1),
    };

    public void GetNeighbors(CGrid _Grid, CRPathNode[] pathFindingGrid, List<CRPathNode> neighbours)
    {
        if ( _Grid.TileMap.data.tileType == tk2dTileMapData.TileType.Rectangular )
        {
            // Clamps a 3x3 block to the grid: for m_Pos (0,5), x runs 0..1 and y runs 4..6, with
            // the node itself skipped.
            int y_start = Mathf.Max(0, m_Pos.y - 1);
            int y_stop = Mathf.Min(_Grid.Height, m_Pos.y + 2);
            int x_start = Mathf.Max(0, m_Pos.x - 1);
            int x_stop = Mathf.Min(_Grid.Width, m_Pos.x + 2);
        
            for ( int y = y_start; y < y_stop; y++ )
            {
                for ( int x = x_start; x < x_stop; x++ )
                {
                    if ( x == m_Pos.x && y == m_Pos.y )
                        continue;

                    CRPathNode neighbour = pathFindingGrid[x*_Grid.Height + y];
                    if ( neighbour.MyState != State.Closed && _Grid.IsWaterAndFree(x, y) )
                        neighbours.Add(neighbour);
                }
            }
        }
        else
        {
            SGridPos[] offsets;
            if ( (m_Pos.y & 1) == 1 ) {
                offsets = offsetsOdd;
            } else {
                offsets = offsetsEven;
            }
            foreach ( SGridPos offset in offsets ) {
                SGridPos pos = offset + m_Pos;
                // Offsets outside the grid are dropped, so edge cells get fewer than eight
                // neighbours.
                if ( pos.x >= 0 && pos.x < _Grid.Width && pos.y >= 0 && pos.y < _Grid.Height ) {
                    var neighbor = pathFindingGrid[pos.x * _Grid.Height + pos.y];
                    if ( neighbor.MyState != State.Closed && _Grid.IsWaterAndFree(pos.x, pos.y) ) {
                        neighbours.Add(neighbor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares by f alone; equal f returns 0, so tie order is left to the heap.
    /// </summary>
    public int CompareTo(CRPathNode other)
    {
        if ( f < other.f )
            return -1;
        else
        if ( f > other.f )
            return 1;
        else
            return 0;
    }
}
