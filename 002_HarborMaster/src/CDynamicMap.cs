using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using HarborMaster;

/// <summary>
/// A dynamic map (either for exactly one path or as path cache for a number of paths)
/// </summary>
public class CDynamicMap
{
    /// <summary>
    /// Terrain we are operating on. We need this for the different world size.
    /// </summary>
    public CTerrain Terrain
    {
        get { return m_Terrain; }
        set { m_Terrain = value; }
    }
    /// <summary>
    /// The start position on the terrain.
    /// </summary>
    public SGridPos StartPos
    {
        get { return m_StartPos; }
        set { m_StartPos = value; }
    }
    /// <summary>
    /// Our target position when we are doing only one path.
    /// </summary>
    public SGridPos TargetPos
    {
        get { return m_TargetPos; }
        set { m_TargetPos = value; }
    }
    /// <summary>
    /// Current position of start node. This is not necessary the startposition as we might jump on ahead of
    /// the pathchanges we would need to recalc otherwise. We need the old position to check if some changes are far ahead (ship
    /// is not touching the path anymore)
    /// </summary>
    public SGridPos CurrentPos
    {
        get { return m_CurrentPos; }
        set { m_CurrentPos = value; }
    }

    public int NumFieldWaitIfTargetIsBlocked { get { return m_NumFieldWaitIfTargetIsBlocked; } set { m_NumFieldWaitIfTargetIsBlocked = value; } }
    /// <summary>
    /// Checks if the pathfinding for this map is completet. Means if we have a calculated path available, including the
    /// the valid target position. If the startnodes rhs values is set to max value, we don't have a valid path given our startpos and target.
    /// So we need to run a search first. (maybe we need to incresae the map size or no possible solution exists)
    /// </summary>
    public bool PathAvailable { get { return m_StartNode != null && !Mathf.Approximately(m_StartNode.RHS, float.MaxValue); } }
    /// <summary>
    /// our width for this map
    /// </summary>
    public int Width { get { return m_Width; } set { m_Width = value; } }
    /// <summary>
    /// our height for this map
    /// </summary>
    public int Height { get { return m_Height; } set { m_Height = value; } }
    /// <summary>
    /// Our current interpolated path position when UpdatePath is called.
    /// </summary>
    public Vector3 PathPosition { get { return m_PathPosition; } set { m_PathPosition = value; } }
    /// <summary>
    /// heap holding all open pathnodes ordered by their values
    /// </summary>
    private CDralaviaMinHeap<CDynamicMapNode> m_Heap = new CDralaviaMinHeap<CDynamicMapNode>(512);
    /// <summary>
    /// A list that holds our newly calculated debug path
    /// </summary>
    private List<Vector3> m_DebugPath;
    /// <summary>
    /// The new start position which needs to be set after a map was updated. We run our update potentially in different threads so we can't modify the member variables directly.
    /// Instead we store our new startnode here to be applied afer calculation has finished.
    /// </summary>
    private CDynamicMapNode m_NewMStartNode;
    /// <summary>
    /// Node at the start of the path, which indicates the current position.
    /// </summary>
    private CDynamicMapNode m_StartNode;
    /// <summary>
    /// Target node of our path.
    /// </summary>
    private CDynamicMapNode m_TargetNode;
    /// <summary>
    /// The start node found by the last initialization of the map.
    /// </summary>
    private CDynamicMapNode m_InitialStartNode;
    /// <summary>
    /// Our last position node, used for calculating path shifts (used in changing heruistics)
    /// </summary>
    private CDynamicMapNode m_LastPosNode;
    /// <summary>
    /// summarized distance (path shifting) to the last keys calculation
    /// </summary>
    private float m_SummarizedDist;
    /// <summary>
    /// our map nodes
    /// </summary>
    private CDynamicMapNode[] m_MapNodes;
    /// <summary>
    /// time since last movement
    /// </summary>
    private float m_Time;
    /// <summary>
    /// Our optional gridcosts. Used to calculate the cost of moving those nodes. If nothing is set, moving has always
    /// the minimum cost.
    /// </summary>
    internal float[] mGridCosts;
    /// <summary>
    /// the terrain we are operaing on. It is important as when we are doing battle arena the terrain can be much smaller than the
    /// actual gridsize
    /// </summary>
    private CTerrain m_Terrain;
    /// <summary>
    /// our start position which indicates the start position of the ship. We might set this to another position than
    /// the ships initial position to be able to recalc the path while the ship is already on the way.
    /// </summary>
    private SGridPos m_StartPos;
    private SGridPos m_TargetPos;
    private SGridPos m_CurrentPos;
    private int m_NumFieldWaitIfTargetIsBlocked;
    private int m_Width;
    private int m_Height;
    private Vector3 m_PathPosition;
    private List<SGridPos> m_NextPathPositions;
    private int m_NumberPositions;

    //precalculated neigbour positions for odd rows. (local storage)
    private static readonly SGridPos[] m_NeighbourDirs =
    {
        new SGridPos(0, -1),new SGridPos(0, 1),new SGridPos(0, 2),new SGridPos(0, -2),new SGridPos(-1, 0),
        new SGridPos(1, -1), new SGridPos(1, 1), new SGridPos(1, 0)
    };
    //precalculated neigbour positions for even rows. (local storage)
    private static readonly SGridPos[] m_NeighbourDirsEven =
    {
        new SGridPos(0, -1),new SGridPos(0, 1),new SGridPos(0, 2),new SGridPos(0, -2),new SGridPos(1, 0),
        new SGridPos(-1, -1), new SGridPos(-1, 1), new SGridPos(-1, 0)
    };

    /// <summary>
    /// Return the current computed path
    /// </summary>
    /// <returns></returns>
    public List<Vector3> GetDebugPath()
    {
        return m_DebugPath;
    }

    /// <summary>
    /// list with our next positions
    /// </summary>
    /// <returns></returns>
    private List<SGridPos> nextPositionsList()
    {
        return m_NextPathPositions;
    }
    /// <summary>
    /// sets a list with the nextpositions.
    /// </summary>
    /// <param name="positions"></param>
    private void setNextPositions(List<SGridPos> positions)
    {
        m_NextPathPositions = positions;
    }

    /// <summary>
    /// Number of positions which we should precalculate
    /// </summary>
    public int NumberPositions { get { return m_NumberPositions; } set { m_NumberPositions = value; } }
    /// <summary>
    /// Create a new map
    /// </summary>
    /// <param name="_StartPos"></param>
    /// <param name="_TargetPos"></param>
    /// <param name="_Terrain"></param>
    /// <param name="costs"></param>
    public CDynamicMap(SGridPos _StartPos, SGridPos _TargetPos, CTerrain _Terrain, float[] costs)
    {
        Terrain = _Terrain;
        StartPos = _StartPos;
        TargetPos = _TargetPos;
        CurrentPos = _StartPos;
   
        // One node slot per grid cell, indexed as x * Height + y; Initialize fills it using the
        // grid size at that time.
        m_MapNodes = new CDynamicMapNode[Terrain.Grid.Width*Terrain.Grid.Height];
        mGridCosts = costs;
        setNextPositions((new List<SGridPos>()));

        //ask at least 3 positions ahead (time to change the path is one tick without drawing... but 3 is actually better as this implies search not only in one direction)
        NumberPositions = 3; 
        // Ships start waiting once they are within five fields (Manhattan distance) of a target
        // that another map holds.
        NumFieldWaitIfTargetIsBlocked = 5;
    }
    /// <summary>
    /// does the current map has reached it's current target
    /// </summary>
    public bool ReachedTarget { get { return m_StartNode == m_TargetNode; } }

    /// <summary>
    /// Interpolates the position of our ship by a given distance. This runs even when another path calculation is
    /// exectued and uses the story for it.
    /// </summary>
    /// <param name="travelledDistance"></param>
    /// <returns></returns>
    public Vector3 UpdatePath(float travelledDistance)
    {
       
        if (PathAvailable)
        {
            // While waiting, m_Time does not advance, so the ship picks up the interpolation where
            // it left off once the target is free.
            if (CheckNeedsWait())
            {
                return PathPosition;
            }

            // The whole part of the travelled distance is the number of tiles to step; the
            // fraction is kept for the lerp. Example: m_Time 0.7 plus 0.6 gives 1.3, so one step
            // and 0.3 is kept.
            m_Time += travelledDistance;
            int steps = (int) m_Time;
            m_Time -= steps;

            //check if we have any updates for our min heap in the meantime. They should come in synchonously from the main thread.
            if (steps > 0)
            {
                // The node looked ahead on the previous call is the node we were interpolating
                // towards, so it is taken first and uses up one step.
                if (m_NewMStartNode != null)
                {
                    m_StartNode = m_NewMStartNode;
                    steps--;
                    m_NewMStartNode = null;
                }
            }

            //If we have to interpolate we need to make shure we have atleast one position available
            float rhs;
            // Each further step follows the neighbour with the lowest G plus movement cost, which
            // is the current best path to the target.
            while (steps > 0 && m_StartNode != m_TargetNode)
            {
                var newStartNode = GetLowestRhsNode(m_StartNode, out rhs);
                if (newStartNode != null)
                {
                    m_StartNode = newStartNode;
                    steps--;
                }
                else
                {
                    //cant get next position,use old one.
                    return PathPosition;
                }
            }

            // Find the next node now so the following calls have a node to interpolate towards.
            if (m_StartNode != m_TargetNode && m_NewMStartNode == null)
            {
                m_NewMStartNode = GetLowestRhsNode(m_StartNode, out rhs);
            }

            if (m_StartNode == null)
            {
                CDralaviaDebug.LogError("No StartNode ?!");
                return PathPosition;
            }

            // No next node means the start is the target or the route is cut off; the last
            // position is kept.
            if (m_NewMStartNode == null)
            {
                return PathPosition;
            }

            //interpolate
            PathPosition = Vector3.Lerp(Terrain.Grid.GetTileCenterPosition(m_StartNode.Pos), Terrain.Grid.GetTileCenterPosition(m_NewMStartNode.Pos), m_Time);
            // StartPos follows the ship so that a later Initialize or StartSearch starts planning
            // from the node it is currently on.
            StartPos = m_StartNode.Pos;

            return PathPosition;
        }
        return PathPosition;
    }

    /// <summary>
    /// Initialization of the map. This reinitialized the map and set all keys to default values. It also adjust the map's size.
    /// </summary>
    public void Initialize()
    {
        m_TargetNode = null;
        m_StartNode = null;
        m_InitialStartNode = null;

        Width = Terrain.Grid.Width;
        Height = Terrain.Grid.Height;
        m_Time = 0.0f;
        CDralaviaDebug.Log(string.Format("GridSize: {0}:{1}", Width, Height));

        for (int i = 0; i < Terrain.Grid.Width; i++)
        {
            for (int j = 0; j < Terrain.Grid.Height; j++)
            {
                CDynamicMapNode node;
                // Node objects are kept across calls, so their costs and key must be reset here or
                // values from the old search would leak into the new one.
                if (m_MapNodes[i*Terrain.Grid.Height + j] == null)
                {
                    node = new CDynamicMapNode(new SGridPos(i, j));
                    m_MapNodes[i*Terrain.Grid.Height + j] = node;
                }
                else
                {
                    node = m_MapNodes[i*Terrain.Grid.Height + j]; //use old one to avoid garbage generation
                    //reset cached values
                    node.G = float.MaxValue;
                    node.RHS = float.MaxValue;
                    node.KeyValue = new CDynamicMapNode.Key();
                    node.InOpenList = false;
                }

                //check if water is swimmable or if this is a positions of a possible ship having this position (if we have already one ship and another is immediate
                //stacked onto this one, we need to make sure that it is a valid position for the path
                if (Terrain.Grid.IsWater(i, j))
                {
                    // Cells occupied by a ship are blocked, except for our own start cell, which
                    // must stay walkable or the path could never leave it.
                    if (FlagExtensions.HasFlag(Terrain.Grid.Grid[i, j], CGrid.EMapFlags.Ship) == false || StartPos == new SGridPos(i, j))
                    {
                        node.Walkable = true;
                    }
                    else
                    {
                        node.Walkable = false;
                    }
                }
                else
                {
                    node.Walkable = false;
                }

                //init start position
                if (StartPos == node.Pos)
                {
                    m_StartNode = node;
                }
                //init target position
                if (TargetPos == node.Pos)
                {
                    m_TargetNode = node;
                }      
            }
        }

        //check node
        if (m_StartNode == null)
        { 
            CDralaviaDebug.LogError(string.Format("Start Node {0}:{1} not found!", StartPos.x, StartPos.y));
        }

        m_InitialStartNode = m_StartNode;
        // The search runs backwards from the target; the target is the only node with RHS 0 and
        // the first one in the open list.
        m_TargetNode.KeyValue = new CDynamicMapNode.Key() {p1 = Heuristic(m_StartNode, m_TargetNode), p2 = 0};
        m_TargetNode.RHS = 0.0f;
        // Key offsets from earlier moves no longer count because the whole map was reset.
        m_SummarizedDist = 0.0f;
        m_Heap.Clear();
        AddNodeToOpenList(m_TargetNode);

        //init start
        PathPosition = Terrain.Grid.GetTileCenterPosition(m_StartNode.Pos);
    }

    /// <summary>
    /// True when the ship is near its target and another map is first in the target's blocked
    /// queue; UpdatePath then holds the ship still.
    /// </summary>
    public bool CheckNeedsWait()
    {
        // Dereferences both nodes, so Initialize must have run and found them.
        var dx = m_StartNode.Pos.x - m_TargetNode.Pos.x;
        var dy = m_StartNode.Pos.y - m_TargetNode.Pos.y;
        var dist = Mathf.Abs(dx) + Mathf.Abs(dy);

        //check distance from startnode to target. If inside a  range we are in looking mode (nearly reached the target
        //we start waiting if any other are in the wait queue.
        if (dist <= NumFieldWaitIfTargetIsBlocked)
        {
            if (CDynamicPathfindingManager.Instance.m_BlockedPathCounts == null)
            {
                return false;
            }
            // The blocked-path queue uses the same x * Height + y index as the map nodes.
            if (CDynamicPathfindingManager.Instance.m_BlockedPathCounts[m_TargetNode.Pos.x * Height + m_TargetNode.Pos.y] == null)
            {
                return false;
            }

            // Only the map at index 0 of the queue may go on; every other map waits.
            bool wait = CDynamicPathfindingManager.Instance.m_BlockedPathCounts[m_TargetNode.Pos.x * Height + m_TargetNode.Pos.y].Count > 0 && CDynamicPathfindingManager.Instance.m_BlockedPathCounts[m_TargetNode.Pos.x * Height + m_TargetNode.Pos.y][0] != this;
            return wait;
        }
        return false;
    }

    /// <summary>
    /// gets the next number of path positions obtained from the next path. After a change of our shortest path and after reaching recactness of the path
    /// we only have to follow the precalculated path which is cached in the list
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public List<SGridPos> GetNextPathPositions(int num)
    {
        if (PathAvailable)
        {
            List<SGridPos> returnlist = new List<SGridPos>();
            float temp;
            var prebNode = m_StartNode;

            if (m_StartNode == null)
            {
                return returnlist;
            }
            returnlist.Add(prebNode.Pos);

            // This gives the current start plus up to num further positions; it stops early if no
            // neighbour has a finite cost.
            while (num-- > 0)
            {
                prebNode = GetLowestRhsNode(prebNode, out temp);
                if (prebNode != null)
                {
                    returnlist.Add(prebNode.Pos);
                }
                else
                {
                    break; //error
                }
            }

            return returnlist;
        }
        return new List<SGridPos>();
    }
    /// <summary>
    /// Updates the map and check for rhs (right hand side equation) of our affected map positions. Creates a new Path if our terrain changed.
    /// We don't actively recalc our full paths all the time. Insted we look up only the rhs values of our neighbours and update those nodes which have
    /// new values.
    /// </summary>
    /// <param name="changedNodes"></param>
    public void Update(List<PathChangedMessage> changedNodes)
    {
        //update heuristics
        m_SummarizedDist += Heuristic(m_StartNode, m_LastPosNode);
        m_LastPosNode = m_StartNode;
        List<CDynamicMapNode> preds = new List<CDynamicMapNode>();

        //the following updates are based on newly changed nodes.
        //Check for updated neighbours if one if these values is changed and recalc only the rhs values of those nodes.
        foreach (var message in changedNodes)
        {
            // Any message position must lie inside the grid, or the index goes out of range.
            var node = m_MapNodes[message.pos.x * Height + message.pos.y];
            node.Walkable = message.Walkable;

            preds.Clear();
            ListNeighbourNodes(node, preds);
            foreach (var neighborNode in preds)
            {
                float cost = MovementCost(node, neighborNode);

                // For a node that became blocked, each neighbour's RHS is worked out again without
                // the step into the blocked node.
                if (!message.Walkable)
                {
                    if (neighborNode != m_TargetNode)
                    {
                        float value1;
                        GetLowestRhsNode(neighborNode, out value1);
                        neighborNode.RHS = value1;
                    }
                    UpdateNode(neighborNode);
                }
                else if (Mathf.Approximately(node.RHS, cost + neighborNode.G) && node != m_TargetNode)
                {
                    float value2;
                    GetLowestRhsNode(node, out value2);
                    node.RHS = value2;
                }

                UpdateNode(node);
            }
        }
        //recompute original path
        ComputeShortestPath();
    }

    /// <summary>
    /// Add a node to the open list of this map
    /// </summary>
    /// <param name="node"></param>
    private void AddNodeToOpenList(CDynamicMapNode node)
    {
        m_Heap.Add(node);
        node.InOpenList = true;
    }

    /// <summary>
    /// Update a nodes position in our openlist, adding/removing it or updating our heap key.
    /// </summary>
    /// <param name="node"></param>
    private void UpdateNode(CDynamicMapNode node)
    {
        //check if we are locally over or underconsistent.
        bool isConsistent = Mathf.Approximately(node.G, node.RHS);
        // An inconsistent node that is already queued only has its key refreshed and its heap
        // position fixed.
        if (isConsistent == false) //we are not consistent
        {
            if (node.InOpenList)
            {
                node.KeyValue = CalcKey(node);
                m_Heap.NotifyRefItemValueChanged(node);
            }
        }
        // Inconsistent nodes join the open list and consistent ones leave it; this keeps
        // InOpenList equal to heap membership.
        if (isConsistent == false && node.InOpenList == false)
        {
            node.KeyValue = CalcKey(node);
            AddNodeToOpenList(node);
        }
        else if (isConsistent && node.InOpenList)
        {
            RemoveNodeFromOpenList(node);
        }
    }
    /// <summary>
    /// Just precalculates the next path positions by incrementing the startnode starting at our currrent startpos.
    /// This method does not recalculate the actual path.
    /// </summary>
    public void ComputeNextPathPositions()
    {
        // The list itself is the lock, so readers of the next-positions list must lock on that
        // same object.
        object lockobj = nextPositionsList();
        Monitor.Enter(lockobj);

        try
        {
            nextPositionsList().Clear(); //flush the list
            int positionsLeft = NumberPositions;

            float temp;
            var prebNode = m_StartNode;

            while (positionsLeft-- > 0 && prebNode != null)
            {
                nextPositionsList().Add(prebNode.Pos);
                prebNode = GetLowestRhsNode(prebNode, out temp);
            }
        }
        finally
        {
            Monitor.Exit(lockobj);
        }
    }

    /// <summary>
    /// calculates the shortest path, repairing the existing one incrementally.
    /// </summary>
    private void ComputeShortestPath()
    {
        int numit = 0;
        CDynamicMapNode node = null;
        CDynamicMapNode.Key oldkey;
        List<CDynamicMapNode> preds = new List<CDynamicMapNode>(8);

        Stopwatch watch = new Stopwatch();
        watch.Start();

        lock (this)
        {
            // Keep expanding while some queued node sorts before the start node or the start is
            // still inconsistent. The limit of 5000 iterations bounds the time per call, and an
            // unfinished search may leave the path incomplete.
            while (((m_Heap.Count > 0 && m_Heap.Top.KeyValue < CalcKey(this.m_StartNode)) || !Mathf.Approximately(this.m_StartNode.RHS, this.m_StartNode.G)) && numit < 5000)
            {
                numit++;

                node = m_Heap.Top;
                if (node == null)
                {
                    CDralaviaDebug.LogError("FAILE!");
                }
                oldkey = CalcKey(node);

                // The key is stale because of m_SummarizedDist growth or cost changes; the node is
                // re-queued with its current key and not expanded.
                if (node.KeyValue < oldkey)
                {
                    node.KeyValue = oldkey;
                    m_Heap.NotifyRefItemValueChanged(node);
                }
                else if (node.G > node.RHS)
                {
                    node.G = node.RHS;
                    node.InOpenList = false;
                    m_Heap.Pop();
                    preds.Clear();
                    ListNeighbourNodes(node, preds);
                    for (int i = 0; i < preds.Count; i++)
                    {
                        float cost = MovementCost(preds[i], node);
                        preds[i].RHS = Mathf.Min(preds[i].RHS, cost + node.G);
                        UpdateNode(preds[i]);
                    }
                }
                else
                {
                    // Underconsistent node: G is set to infinity, and every neighbour whose RHS
                    // came through the old G is worked out again.
                    float gold = node.G;
                    node.G = float.MaxValue;
                    if (node != m_TargetNode)
                    {
                        float value;
                        GetLowestRhsNode(node, out value);
                        node.RHS = value;
                    }
                    UpdateNode(node);
                    preds.Clear();
                    ListNeighbourNodes(node, preds);
                    for (int i = 0; i < preds.Count; i++)
                    {
                        float cost = MovementCost(preds[i], node);
                        if (Mathf.Approximately(preds[i].RHS, cost + gold) && preds[i] != m_TargetNode)
                        {
                            float value;
                            GetLowestRhsNode(preds[i], out value);
                            preds[i].RHS = value;
                        }
                        UpdateNode(preds[i]);
                    }
                }
            }

            // Only successful searches go into the manager's statistics and rebuild the debug
            // path.
            if (!Mathf.Approximately(m_StartNode.RHS, float.MaxValue))
            {
                watch.Stop();
                CDynamicPathfindingManager.Instance.m_NumJobs++;
                CDynamicPathfindingManager.Instance.m_NumTicks += (int) watch.ElapsedTicks;
                CDynamicPathfindingManager.Instance.m_NumIterations += numit;
                if (m_DebugPath == null)
                {
                    m_DebugPath = new List<Vector3>();
                }
                m_DebugPath.Clear();
                node = m_StartNode;

                int iterationcount = 0;
                // The limit of 500 steps stops the debug walk from looping forever if the
                // lowest-RHS links form a cycle.
                while (node != m_TargetNode && iterationcount < 500)
                {
                    iterationcount++;
                    // Raised 100 units so the debug line is drawn above the terrain.
                    m_DebugPath.Add(Terrain.Grid.GetTileCenterPosition(node.Pos) + new Vector3(0f, 100f, 0f));
                    float lastvalue;

                    node = GetLowestRhsNode(node, out lastvalue);
                    if (node == null)
                    {
                        break;
                    }
                }
            }
            else
            {
                CDynamicPathfindingManager.Instance.m_NumFailedJobs++;
            }
            //compare to performance maximum
            if (CDynamicPathfindingManager.Instance.m_MaxHeapCapacity < m_Heap.Capacity)
            {
                CDynamicPathfindingManager.Instance.m_MaxHeapCapacity = m_Heap.Capacity;
            }
        }
    }

    /// <summary>
    /// Returns the neighbour with the lowest G plus step cost, and that sum. Neighbours with
    /// infinite G or blocked cost are skipped. Gives null and float.MaxValue when no neighbour can
    /// be reached.
    /// </summary>
    private CDynamicMapNode GetLowestRhsNode(CDynamicMapNode current, out float lowestValue)
    {
        List<CDynamicMapNode> test = new List<CDynamicMapNode>(8);
        ListNeighbourNodes(current, test);

        float value = float.MaxValue;
        CDynamicMapNode node = null;
        if (test.Count > 0)
        {
            for (int j = 0; j < test.Count; j++)
            {
                float cost;
                var rhs = MovementCost(current, test[j]);

                if (test[j].G != float.MaxValue && rhs != float.MaxValue)
                {
                    cost = test[j].G + rhs;
                    if (cost < value)
                    {
                        value = cost;
                        node = test[j];
                    }
                }
            }
            lowestValue = value;
            return node;
        }
        lowestValue = float.MaxValue;
        return null;
    }

    /// <summary>
    /// Start a new search with the current map.(calculates the path for us, our target and our startposition)
    /// </summary>
    public void StartSearch()
    {
        // m_LastPosNode is taken after Initialize sets the start node, so Update measures how
        // far the ship moved from this point.
        Initialize();
        m_LastPosNode = m_StartNode;
        ComputeShortestPath();
    }

    /// <summary>
    /// Calc movementcost between two nodes.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    private float MovementCost(CDynamicMapNode from , CDynamicMapNode to)
    {
        if (from==null || to== null)
        {
            return float.MaxValue;
        }

        if (!to.Walkable)
        {
            return float.MaxValue;
        }

        // A cell held in the blocked queue by another map costs as much as a wall, but not for the
        // map that is first in line.
        if (CDynamicPathfindingManager.Instance.m_BlockedPathCounts != null)
        {
            if (CDynamicPathfindingManager.Instance.m_BlockedPathCounts[to.Pos.x * Terrain.Grid.Height + to.Pos.y] != null)
            {
                if (CDynamicPathfindingManager.Instance.m_BlockedPathCounts[to.Pos.x * Terrain.Grid.Height + to.Pos.y].Count > 0)
                {
                    if (CDynamicPathfindingManager.Instance.m_BlockedPathCounts[to.Pos.x * Terrain.Grid.Height + to.Pos.y][0] !=
                        this)
                    {
                        return float.MaxValue;
                    }
                }
            }
        }

        float m = 1;
        if (mGridCosts != null)
        {
            // Grid costs are multipliers with a floor of 1, so a step never costs less than the
            // plain distance between tile centres.
            m = Mathf.Max(1, mGridCosts[to.Pos.x*Terrain.Grid.Height + to.Pos.y]);
        }
        if(Mathf.Approximately(m, float.MaxValue))
        {
            return float.MaxValue;
        }

        // Euclidean distance between tile centres times the multiplier. Example: with tile size 1,
        // a diagonal step with multiplier 2 costs about 2.83.
        return ((Terrain.Grid.GetTileCenterPosition(from.Pos)) - Terrain.Grid.GetTileCenterPosition(to.Pos)).magnitude * m;
    }

    /// <summary>
    /// List the neighbour nodes of a given node.
    /// </summary>
    /// <param name="node"></param>
    /// <param name="neighbours"></param>
    private void ListNeighbourNodes(CDynamicMapNode node, List<CDynamicMapNode> neighbours)
    {
        if (node == null)
        {
            return;
        }

        // Staggered rows: the direction set depends on whether the row y is odd or even, and (0,±2)
        // is the cell directly above or below, so neighbour links are symmetric.
        foreach (var dir in ((node.Pos.y & 1) == 1 ? m_NeighbourDirs : m_NeighbourDirsEven))
        {
            SGridPos pos = dir + node.Pos;
            if (pos.x == node.Pos.x && pos.y == node.Pos.y)
            {
                continue;

            }
            if (pos.x < 0 || pos.x >= m_Terrain.Grid.Width || pos.y < 0 || pos.y >= m_Terrain.Grid.Height)
            {
                continue;
            }
            CDynamicMapNode neighbour = m_MapNodes[pos.x * Terrain.Grid.Height + pos.y];
            if (neighbour != null)
            {
                neighbours.Add(neighbour);
            }
        }
    }

    /// <summary>
    /// Our KEY calculation. This is trying to place this item within the heap. We use 
    /// the minimal overall costs G + RHS to the target as well as the current G distance as weighting parameters.
    /// When we are using a battle arena we must include the overall costs (our general G - cost form StartPos) starting
    /// with the last tick. This ensures that all ship are running into a similar direction ensuring constant states of the
    /// path in total and also reducing the amount of calculations needed especially when our ship are close to each other.
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    public CDynamicMapNode.Key CalcKey(CDynamicMapNode node)
    {
        // As in D* Lite: p1 is min(G, RHS) plus the heuristic from the start plus the key
        // modifier, and p2 breaks ties.
        float minGRhsGScore = Mathf.Min(node.G, node.RHS);
        //our distance is m_SummarizedDist +Heuristic() (distance from startpos to target) + minimum cost from Node to target
        CDynamicMapNode.Key key = new CDynamicMapNode.Key()
        {
            p1 = (minGRhsGScore) + Heuristic(m_StartNode, node) + m_SummarizedDist,
            p2 = minGRhsGScore
        };
        return key;
    }

    /// <summary>
    /// our eurostic function used to calculate the distance between two nodes
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public float Heuristic(CDynamicMapNode a, CDynamicMapNode b)
    {
        // Straight-line distance between tile centres. It never exceeds MovementCost, because the
        // multiplier is at least 1.
        return ((Terrain.Grid.GetTileCenterPosition(a.Pos))- Terrain.Grid.GetTileCenterPosition(b.Pos)).magnitude;
    }

    //remove a node out of the open list
    private void RemoveNodeFromOpenList(CDynamicMapNode node)
    {
        bool removed = m_Heap.RemoveRef(node);
        if (removed == false)
        {
            CDralaviaDebug.LogError("Fatal!");
        }

        node.InOpenList = false;
    }
}
