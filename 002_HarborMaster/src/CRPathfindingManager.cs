/*
 * Runs A* route searches on a grid, either on the caller's thread or on two low-priority worker
 * threads. SearchAsync queues a job under m_JobLock. A worker dequeues it, answers it from the
 * start-to-end path cache or runs Search with its own heap and node array, then queues it under
 * m_DoneJobsLock. OnUpdateManager drains that queue and calls each callback on the update thread.
 * m_Started gates new jobs; CancelAllCurrentJobs clears it until AllowNewJobs, and a grid change
 * drops the whole cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

public class CRPathfindingManager : CDralaviaManagerBase
{
/// <summary>
/// Cached route for one start/end pair, stored without any position offset; m_Result is shared by
/// every job that hits this entry, so callers must not modify it.
/// </summary>
public class CPathData
{
    public List<CRPathNode> m_Result;
    public List<Vector3> m_Positions;
};

/// <summary>
/// One asynchronous request; a worker fills m_Result and m_Positions before the job reaches its
/// callback.
/// </summary>
public class CPathfindingJob
{
    public CGrid m_Grid;
    public CRPathNode m_Start;
    public CRPathNode m_End;
    public System.Action<CPathfindingJob> m_Callback;
    public int m_JobId;
    public List<CRPathNode> m_Result;
    public List<Vector3> m_Positions;
    public bool m_CalcPositions;
    /// <summary>
    /// Added to the last position only, and never stored in the cache.
    /// </summary>
    public Vector2 m_PositionOffset;
}

/// <summary>
/// Keyed by start cell, then end cell; the workers lock each inner dictionary and each CPathData on
/// its own.
/// </summary>
private Dictionary<SGridPos, Dictionary<SGridPos, CPathData>> m_PathCache;
    
/// <summary>
/// Synchronized locks the instance, so two workers can't both see null and build separate maps;
/// after OnGridChange drops the map, the next call builds an empty one.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
Dictionary<SGridPos, Dictionary<SGridPos, CPathData>> GetPathCache()
{
    if ( m_PathCache == null )
    {
        m_PathCache = new Dictionary<SGridPos, Dictionary<SGridPos, CPathData>>(128);
    }
    return m_PathCache;
}


/// <summary>
/// Finished jobs waiting for OnUpdateManager; guarded by m_DoneJobsLock.
/// </summary>
private Queue<CPathfindingJob> m_DoneJobs          = new Queue<CPathfindingJob>(16);
private Thread[] m_Threads;

/// <summary>
/// Pending requests; guarded by m_JobLock together with m_Started.
/// </summary>
private Queue<CPathfindingJob> m_Jobs              = new Queue<CPathfindingJob>(16);

/// <summary>
/// Per-thread buffers indexed by the worker's thread number, so workers never share an open set or
/// a node array.
/// </summary>
private CDralaviaMinHeap<CRPathNode>[] m_WorkingSets;
private static CRPathfindingManager s_Instance;

public static CRPathfindingManager Instance
{
    get { return s_Instance; }
}
private int m_NextJobId = 0;
private object m_JobLock;
private object m_DoneJobsLock;
private CRPathNode[][] m_GridPathNodes;
private System.Random[] m_Randoms;
private bool m_Started;

private CGrid m_LastGrid;

public CGrid LastGrid
{
    get { return m_LastGrid; }
}

/// <summary>
/// Totals gathered by the workers: jobs done, stopwatch ticks, A* iterations of successful
/// searches, and cache hits.
/// </summary>
public int m_NumJobs = 0;
public long m_TotalTicks = 0;
public int m_TotalIterations = 0;
public int m_NumCacheHits = 0;

/// <summary>
/// Cancels all current jobs. Blocks until all internal queues are empty
/// </summary>
public void CancelAllCurrentJobs()
{
    lock ( m_JobLock )
    {
        m_Jobs.Clear();
        // While m_Started is false, SearchAsync rejects requests with -1 until AllowNewJobs runs.
        m_Started = false;
    }

    lock ( m_DoneJobsLock )
    {
        m_DoneJobs.Clear();
        m_Started = false;
    }

    // Wait for thread to finish processing the current job
    Thread.Sleep(1000);
}

public void AllowNewJobs()
{
    lock ( m_JobLock )
    {
        m_Started = true;
    }
}

/// <summary>
/// Returns null on an empty queue; the worker then sleeps 1 ms and polls again.
/// </summary>
CPathfindingJob RequestNewJob()
{
    CPathfindingJob job = null;

    lock ( m_JobLock )
    {
        if ( m_Jobs.Count > 0 )
        {
            job = m_Jobs.Dequeue();
        }
    }
    return job;
}

protected override void OnAddManager()
{
    s_Instance = this;
    base.OnAddManager();
    m_JobLock = new object();
    m_DoneJobsLock = new object();
    // Index i selects m_WorkingSets[i], m_GridPathNodes[i] and m_Randoms[i] for the thread started
    // with i.
    int numThreads = 2;
    m_Threads = new Thread[numThreads];
    m_WorkingSets = new CDralaviaMinHeap<CRPathNode>[numThreads];

    for ( int i=0; i<m_WorkingSets.Length; ++i ) {
        m_WorkingSets[i] = new CDralaviaMinHeap<CRPathNode>(512);
    }

    m_GridPathNodes = new CRPathNode[numThreads][];

    m_Randoms = new System.Random[numThreads];
    for ( int i=0; i<numThreads; ++i )
    {
        ParameterizedThreadStart st = new ParameterizedThreadStart(ThreadFunc);
        m_Threads[i] = new Thread(st);
        m_Threads[i].Priority = System.Threading.ThreadPriority.Lowest;
        // Background threads don't keep the process alive if OnRemoveManager is never reached.
        m_Threads[i].IsBackground = true;
        m_Threads[i].Start(i);
    }

    m_Started = true;
}

public void AddGridChangedHandler() {
    CEntityManager.Instance.AddOnGridChanged(OnGridChange);
}

void OnGridChange() {
    string LogText = "Gridchange detected";
    CDralaviaDebug.Log(LogText);
    
    // Dropping the reference clears every cached route at once; GetPathCache builds a fresh map on
    // the next lookup.
    if ( m_PathCache != null )
    {
        lock ( m_PathCache )
        {
            m_PathCache = null;
        }
    }
}

protected override void OnUpdateManager(float aTimeElapsed)
{
    base.OnUpdateManager(aTimeElapsed);
    lock ( m_DoneJobsLock )
    {
        try
        {
        // Callbacks run on the update thread while m_DoneJobsLock is held, so a worker finishing a
        // job waits until they return. An exception ends the loop, and the remaining jobs run on
        // the next update.
        while ( m_DoneJobs.Count > 0 )
        {
            CPathfindingJob pj = m_DoneJobs.Dequeue();

            if ( pj.m_Callback != null )
            {
                pj.m_Callback.Invoke(pj);
            }
        }
        }
        catch ( System.Exception ex )
        {
            CDralaviaDebug.LogError(ex);
        }
    }
}


void ThreadFunc(object _ThreadIndex)
{
    int threadNum = 0;
    try
    {
        threadNum = (int)_ThreadIndex;
        while ( true )
        {
            try
            {
                CPathfindingJob job = RequestNewJob();
                if ( job != null )
                {
                    Stopwatch t = new Stopwatch();
                    t.Start();

                    // A hit fills m_Positions and m_Result from the cache even when
                    // m_CalcPositions is false.
                    if ( CacheRetrieve(job) )
                    {
                        // Cache hits share the route list; positions are copied and this job's own
                        // offset is applied to the copy.
                        m_NumCacheHits++;
                        if ( job.m_Positions.Count > 0 )
                        {
                            job.m_Positions = new List<Vector3>(job.m_Positions);
                            Vector3 hitLastPos = job.m_Positions[job.m_Positions.Count - 1];
                            hitLastPos += new Vector3(job.m_PositionOffset.x, job.m_PositionOffset.y, 0);
                            job.m_Positions[job.m_Positions.Count - 1] = hitLastPos;
                        }
                    }
                    else
                    {
                        // A miss searches with this thread's buffers. An empty result, or
                        // m_CalcPositions false, leaves m_Positions null and caches nothing.
                        job.m_Result = Search(job, threadNum);

                        if ( job.m_CalcPositions )
                        {
                            if ( job.m_Result.Count > 0 )
                            {
                                job.m_Positions = GetPositions(job.m_Grid, job.m_Result);
                                // Caches the list before the offset is applied, then offsets a
                                // copy, so the cached last point stays un-offset. With offset
                                // (2,3), a last point (100,50,0) becomes (102,53,0) only in the
                                // job's copy.
                                CacheAdd(job);

                                if ( job.m_Positions != null && job.m_Positions.Count > 0 )
                                {
                                    job.m_Positions = new List<Vector3>(job.m_Positions);
                                    Vector3 lastPos = job.m_Positions[job.m_Positions.Count - 1];
                                    lastPos += new Vector3(job.m_PositionOffset.x, job.m_PositionOffset.y, 0);
                                    job.m_Positions[job.m_Positions.Count - 1] = lastPos;
                                }
                            }
                        }
                    }

                    lock ( m_DoneJobsLock )
                    {
                        m_DoneJobs.Enqueue(job);
                    }

                    t.Stop();
                    m_TotalTicks += t.ElapsedTicks;
                    m_NumJobs++;
                    t.Reset();
                }
                else
                {
                    // An interrupt from OnRemoveManager surfaces at a blocking call such as this
                    // Sleep.
                    Thread.Sleep(1);
                }
            }
            catch ( System.Exception ex )
            {
                // Interrupt from OnRemoveManager arrives here first; break ends the loop instead of
                // logging it as an error.
                if ( ex is ThreadInterruptedException )
                    break;
                CDralaviaDebug.LogError("Exception in worker thread: " + ex.ToString());
            }
        }
    }
    catch ( System.Exception ex )
    {
        // Only exceptions escaping the inner loop reach here; an interrupt still isn't logged as
        // an error.
        if ( !(ex is ThreadInterruptedException ) )
        {
            CDralaviaDebug.LogError("Unexpected Death: " + ex.ToString());
        }
    }

    CDralaviaDebug.Log("CRPathfindingManager: terminating worker thread");
}

protected override void OnRemoveManager()
{
    // Unsubscribes first, so no grid change arrives while the workers are stopping.
    if ( CEntityManager.Instance != null )
    {
        CEntityManager.Instance.RemoveGridChanged(OnGridChange);
    }
    string LogText = "Waiting for workerthread to stop";
    CDralaviaDebug.Log(LogText);

    for ( int i=0; i<m_Threads.Length; ++i )
    {
        // Workers loop forever, so Interrupt is the only way they stop; Join waits up to 5 s for each
        // one.
        m_Threads[i].Interrupt();
    }
    for ( int i=0; i<m_Threads.Length; ++i )
    {
        m_Threads[i].Join(5000);
    }

    CDralaviaDebug.Log("Done");

    CDralaviaDebug.Log("Removing pathfinder manager");
    s_Instance = null;

    base.OnRemoveManager();
}

public List<CRPathNode> Search(CGrid _Grid, CRPathNode _Start, CRPathNode _End)
{
    List<Vector3> positions = null;
    return Search(_Grid, _Start, _End, ref positions);
}

/// <summary>
/// Runs on the caller's thread with fresh buffers and never uses the cache. Positions are made only
/// when the caller passes a non-null list, and they are appended to its contents.
/// </summary>
public List<CRPathNode> Search(CGrid _Grid, CRPathNode _Start, CRPathNode _End, ref List<Vector3> _Positions)
{
    List<CRPathNode> path = SearchWithNewBuffers(_Grid, _Start, _End);
    if ( _Positions != null )
    {
        _Positions.Capacity = Mathf.Max(path.Count, _Positions.Capacity);
        _Positions = GetPositions(_Grid, path, _Positions);
    }
    return path;
}

public int SearchAsync(CGrid _Grid, CRPathNode _Start, CRPathNode _End, System.Action<CPathfindingJob> _Callback )
{
    return SearchAsync(_Grid, _Start, _End, _Callback, false, Vector2.zero);
}

public int SearchAsync(CGrid _Grid, CRPathNode _Start, CRPathNode _End, System.Action<CPathfindingJob> _Callback, bool _CalcPositions, Vector2 positionOffset)
{
    // Recorded even when the request is then rejected.
    m_LastGrid = _Grid;

    lock ( m_JobLock )
    {
        // Returns -1 while m_Started is false, so callers can tell a rejection from a job id.
        if ( !m_Started )
            return -1;

        m_Jobs.Enqueue(new CPathfindingJob
                       {
                       m_JobId = m_NextJobId,
                       m_Grid = _Grid,
                       m_Start = _Start,
                       m_End = _End,
                       m_Callback = _Callback,
                       m_CalcPositions = _CalcPositions,
                       m_PositionOffset = positionOffset
                       });
    }
    // Job ids rise from 0 in the order requests are accepted.
    return m_NextJobId++;
}

List<CRPathNode> Search(CPathfindingJob _Job, int id)
{
    // Allocated on this thread's first job from that job's grid size, then reused.
    if ( m_GridPathNodes[id] == null )
    {
        m_GridPathNodes[id] = new CRPathNode[_Job.m_Grid.Width * _Job.m_Grid.Height];
    }

    return Search(_Job.m_Grid, _Job.m_Start, _Job.m_End, m_WorkingSets[id], m_GridPathNodes[id]);
}

List<CRPathNode> SearchWithNewBuffers(CGrid _Grid, CRPathNode _Start, CRPathNode _End)
{  
    return Search(_Grid, _Start, _End, new CDralaviaMinHeap<CRPathNode>(), new CRPathNode[_Grid.Height * _Grid.Width]);
}

/// <summary>
/// Every cell is reset before each search because the node array is reused. Flags are copied from
/// the grid so IsWalkable sees the current map.
/// </summary>
List<CRPathNode> Search(CGrid _Grid, CRPathNode _Start, CRPathNode _End, CDralaviaHeap<CRPathNode> _WorkingSet, CRPathNode[] _PathFindingGrid)
{
    for ( int x=0; x<_Grid.Width; ++x) {
        for ( int y=0; y<_Grid.Height; ++y) {
            if ( _PathFindingGrid[x*_Grid.Height + y] == null ) {
            _PathFindingGrid[x*_Grid.Height+y] = new CRPathNode(new SGridPos(x, y));
            }
            CRPathNode node = _PathFindingGrid[x*_Grid.Height+y];
            node.m_Parent = null;
            node.m_Flags = _Grid.Grid[x,y];
            node.f = node.g = node.h = 0;
            node.MyState = CRPathNode.State.New;
        }
    }
    return Search(_Grid, _PathFindingGrid, _WorkingSet, _Start, _End);
}

private List<CRPathNode> Search (CGrid grid, CRPathNode[] grid_path_nodes, CDralaviaHeap<CRPathNode> working_set, CRPathNode start, CRPathNode end)
{
    List<CRPathNode> neighbours = new List<CRPathNode>(8);

    // The caller's start object seeds the heap, not the array node at that cell. The end is
    // matched by m_Pos, so it need not be an array node either.
    working_set.Clear();
    working_set.Add(start);

    int iterations = -1;
    while ( working_set.Count > 0 ) {
        ++iterations;

        // Gives up after 5000 expansions and returns an empty path, the same as an exhausted open
        // set.
        if ( iterations > 5000 )
            return new List<CRPathNode>(0);

        CRPathNode cur_node = working_set.Top;

        if ( cur_node.m_Pos == end.m_Pos ) {
            List<CRPathNode> path = new List<CRPathNode>(64);
            // Walks back to the node with no parent, which is left out. For S→A→B with B the end,
            // the result is [A, B]; a start equal to the end gives an empty list.
            for ( CRPathNode n = cur_node; n.m_Parent != null; n = n.m_Parent ) {
                path.Add(n);
            }
            path.Reverse();
            m_TotalIterations += iterations;
            return path;
        } else {
            working_set.Pop();
            cur_node.MyState = CRPathNode.State.Closed;

            neighbours.Clear();
            cur_node.GetNeighbors(grid, grid_path_nodes, neighbours);
            for ( int nb = 0; nb < neighbours.Count; nb++ ) {
                CRPathNode neighbour = neighbours[nb];
                // GetNeighbors has already dropped closed and non-free cells; this adds the Water
                // flag test.
                if ( neighbour.MyState == CRPathNode.State.Closed || !neighbour.IsWalkable() )
                    continue;

                float g_score = 0.0f;

                Vector3 myPos = GetWorldPosition(cur_node.m_Pos);
                Vector3 neighbourPos = GetWorldPosition(neighbour.m_Pos);

                // Step cost is the world distance between tile centres, so diagonal and hex steps
                // cost their real length.
                g_score = cur_node.g + (myPos - neighbourPos).magnitude;

                bool found = false;
                bool is_in_openset = false;
                is_in_openset = (neighbour.MyState == CRPathNode.State.Open);

                // A node seen for the first time gets its heuristic once and joins the heap. An
                // open node changes only if this route is cheaper, and then the heap is told its f
                // dropped.
                if ( !is_in_openset ) {
                    found = true;
                    neighbour.h = Heuristic(neighbour.m_Pos, end.m_Pos);

                    neighbour.MyState = CRPathNode.State.Open;
                } else if ( g_score < neighbour.g ) {
                    found = true;
                } 

                if ( found ) {
                    neighbour.m_Parent = cur_node;
                    neighbour.g = g_score;
                    neighbour.f = neighbour.g + neighbour.h;
                    if ( !is_in_openset )
                        working_set.Add(neighbour);
                    else
                        working_set.NotifyRefItemValueChanged(neighbour);
                }
            }
        }
    }

    // Does not exist a path, or the search didnt exhaust its closed list.
    return new List<CRPathNode>(0); 
    
}

/// <summary>
/// True only when all four orthogonal neighbours of the cell pass the grid's water-and-free test.
/// </summary>
bool IsWaterAndFree (CGrid grid, CRPathNode _cell)
{
    return grid.IsWaterAndFree(_cell.m_Pos.x + 1, _cell.m_Pos.y) && grid.IsWaterAndFree(_cell.m_Pos.x - 1, _cell.m_Pos.y) && grid.IsWaterAndFree(_cell.m_Pos.x, _cell.m_Pos.y - 1) && grid.IsWaterAndFree(_cell.m_Pos.x, _cell.m_Pos.y + 1);
}

/// <summary>
/// Straight-line world distance in the same units as the step cost, so it can't exceed the cost of
/// any route.
/// </summary>
float Heuristic (SGridPos _From, SGridPos _To)
{
    return (GetWorldPosition(_From) - GetWorldPosition(_To)).magnitude;
}

/// <summary>
/// Reads positions from CEntityManager's terrain grid, not from the grid passed to a search.
/// </summary>
public Vector3 GetWorldPosition(SGridPos pos)
{
    return CEntityManager.Instance.Terrain.Grid.GetTileCenterPosition(pos.x, pos.y);
}

        /// <summary>
        /// Appends one tile centre per path node, in order; the start cell is absent because the
        /// path leaves it out.
        /// </summary>
        List<Vector3> GetPositions(CGrid _Grid, List<CRPathNode> _Nodes, List<Vector3> _Out)
{
    for ( int i=0; i<_Nodes.Count; ++i )
        {
        Vector3 position = _Grid.GetTileCenterPosition(_Nodes[i].m_Pos);
        _Out.Add(position);
        }
    return _Out;
}

List<Vector3> GetPositions(CGrid _Grid, List<CRPathNode> _Nodes)
{
    List<Vector3> list = new List<Vector3>(_Nodes.Count);
    return GetPositions(_Grid, _Nodes, list);
}

/// <summary>
/// Locks map, then inner dictionary, then entry, the same order CacheAdd uses. A hit needs both
/// lists set, and it hands back the shared cached lists.
/// </summary>
bool CacheRetrieve(CPathfindingJob _Job)
{
    var map = GetPathCache();
    Dictionary<SGridPos, CPathData> dict;
    bool hasDict = false;
    lock ( map ) {
        hasDict = map.TryGetValue(_Job.m_Start.m_Pos, out dict);
    }

    if ( hasDict )
    {
        CPathData data;
        lock ( dict )
        {
            if ( dict.TryGetValue(_Job.m_End.m_Pos, out data ) )
            {
                lock ( data )
                {
                    if ( data.m_Positions != null && data.m_Result != null )
                    {
                        _Job.m_Positions = data.m_Positions;
                        _Job.m_Result = data.m_Result;
                        return true;
                    }
                }
            }
        }
    }
    return false;
}

void CacheAdd(CPathfindingJob _Job)
{
    var map = GetPathCache();
    Dictionary<SGridPos, CPathData> dict;
    bool hasDict = false;
    lock ( map ) {
        hasDict = map.TryGetValue(_Job.m_Start.m_Pos, out dict);
    }

    // An existing entry keeps any field the job leaves null.
    if ( hasDict )
    {
        CPathData data;
        lock (dict)
        {
            if ( dict.TryGetValue(_Job.m_End.m_Pos, out data ) )
            {
                lock ( data )
                {
                    if ( _Job.m_Positions != null )
                    {
                        data.m_Positions = _Job.m_Positions;
                    }
                    if ( _Job.m_Result != null )
                    {
                        data.m_Result = _Job.m_Result;
                    }
                }
            }
            else
            {
                data = new CPathData();
                if ( _Job.m_Positions != null )
                {
                    data.m_Positions = _Job.m_Positions;
                }
                if ( _Job.m_Result != null )
                {
                    data.m_Result = _Job.m_Result;
                }
                dict.Add(_Job.m_End.m_Pos, data);
            }
        }
    }
    else
    {
        // The new inner dictionary is built outside the map lock, so the start key is checked
        // again under it. If another worker added that key meanwhile, the entry goes into that
        // worker's dictionary instead.
        dict = new Dictionary<SGridPos, CPathData>();
        CPathData data = new CPathData();
        if ( _Job.m_Positions != null )
        {
            data.m_Positions = _Job.m_Positions;
        }
        if ( _Job.m_Result != null )
        {
            data.m_Result = _Job.m_Result;
        }
        dict.Add(_Job.m_End.m_Pos, data);

        lock ( map )
        {
            Dictionary<SGridPos, CPathData> existing;
            if ( map.TryGetValue(_Job.m_Start.m_Pos, out existing) )
            {
                lock ( existing )
                {
                    existing[_Job.m_End.m_Pos] = data;
                }
            }
            else
            {
                map.Add(_Job.m_Start.m_Pos, dict);
            }
        }
    }
}

/// <summary>
/// Draws every cached route: a line between consecutive points and a radius-30 sphere on each point
/// after the first.
/// </summary>
public override void OnDrawGizmos()
{
    Color OldColor = Gizmos.color;
    Gizmos.color = Color.white;

    var map = GetPathCache();
    foreach ( var kvp1 in map ) {
        foreach ( var kvp2 in kvp1.Value ) { 
            for ( int j=0; j<kvp2.Value.m_Positions.Count-1; j++ ) {
                Gizmos.DrawSphere(kvp2.Value.m_Positions[j+1], 30);
                Gizmos.DrawLine(kvp2.Value.m_Positions[j], kvp2.Value.m_Positions[j+1]);
            }
        }
    }

    Gizmos.color = OldColor;
}

}
