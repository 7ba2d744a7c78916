/*
 * Runs path searches for CDynamicMap objects on background worker threads and tracks which maps
 * have reported grid cells as blocked. CreateMap hands out a map, reusing one from
 * m_CompletedMapPool when possible, and registers it in m_AreWeFinished. Each worker pass takes
 * the oldest map from m_JobPool, searches it with the shared cost array, moves it to
 * m_FinishedMaps, then applies queued walkability changes and recycles maps listed in
 * m_IgnoreMessages. Setup waits for the first update that finds terrain; removal stops and aborts
 * the workers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class CDynamicPathfindingManager : CDralaviaManagerBase
{
	/// <summary>
	/// One list per grid cell, indexed by x * Grid.Height + y, holding the maps that reported that
	/// cell blocked; it stays null until the first update that finds terrain.
	/// </summary>
	public System.Collections.Generic.List<CDynamicMap>[] m_BlockedPathCounts;
	public CDynamicPathfindingManager()
	{
		
	}
	
	public CDynamicMap CreateMap(SGridPos _StartPos, SGridPos _TargetPos)
	{		
		// The m_AreWeFinished lock also guards m_CompletedMapPool, here and in HandleMessages.
		lock (m_AreWeFinished)
		{
			// A pooled map is taken from the end of the list and only has its positions reset;
			// Initialize runs only on new maps.
			if (m_CompletedMapPool.Count > 0)
			{
				CDynamicMap mActiveMap = m_CompletedMapPool[m_CompletedMapPool.Count - 1];
				m_CompletedMapPool.Remove(mActiveMap);
				m_AreWeFinished.Add(mActiveMap);
				
				mActiveMap.StartPos = _StartPos;
				mActiveMap.TargetPos = _TargetPos;
				mActiveMap.CurrentPos = _StartPos;
				return mActiveMap;
			}
			else
			{
				// costArray is still null if this runs before setup, but the worker sets
				// mGridCosts again before each search.
				CDynamicMap mActiveMap = new CDynamicMap(_StartPos, _TargetPos, CEntityManager.Instance.Terrain, costArray);
				m_AreWeFinished.Add(mActiveMap);
				mActiveMap.Initialize();
				return mActiveMap;
			}
		}
	}

	/// <summary>
	/// The change is only queued here and applied later on the worker thread by
	/// HandleLegacyMessages.
	/// </summary>
	public void SetPathWalkable(SGridPos pos, bool walkable, CDynamicMap myMap)
	{
		lock (m_BlockedMessages)
		{
			m_BlockedMessages.Add(new PathChangedMessage { pos = pos, Walkable = walkable, myMap = myMap});
		}
	}

	private System.Threading.Thread[] m_WorkThread;
	private float[] costArray;
	private static CDynamicPathfindingManager m_Instance;
	
	public static CDynamicPathfindingManager Instance
	{
		get { return m_Instance; }
	}
	
	private List<CDynamicMap> m_CompletedMapPool = new List<CDynamicMap>();
	private List<CDynamicMap> m_AreWeFinished = new List<CDynamicMap>();
	private List<CDynamicMap> m_JobPool = new List<CDynamicMap>();
	private List<PathChangedMessage> m_BlockedMessages = new List<PathChangedMessage>();
	private List<CDynamicMap> m_IgnoreMessages = new List<CDynamicMap>();
	private List<CDynamicMap> m_FinishedMaps = new List<CDynamicMap>();
	public int m_NumJobs = 0;
	public int m_NumTicks = 0;
	public int m_NumFailedJobs = 0;
	public int m_NumIterations = 0;
	public int m_MaxHeapCapacity = 0;
	protected override void OnAddManager()
	{
		m_Instance = this;	
		
		base.OnAddManager();
		
		m_WorkThread = new System.Threading.Thread[THREAD_COUNT];
		
		for (int i = 0; i < THREAD_COUNT; ++i)
		{
			m_WorkThread[i] = new System.Threading.Thread(new System.Threading.ThreadStart(CDynamicPathfindingThreadMethod));
		}
	}
	
	bool m_Active = true;
	readonly int THREAD_COUNT = 1;
	/// <summary>
	/// Maps are taken in queue order, and the pass sleeps 1 ms even when there is no work.
	/// </summary>
	void CDynamicPathfindingThreadMethod()
	{
		try
		{
			while (m_Active)
			{
				CDynamicMap mActiveMap = null;
				lock (m_JobPool)
				{
					if (m_JobPool.Count > 0)
					{
						mActiveMap = m_JobPool[0];
						m_JobPool.RemoveAt(0);
					}
				}
				
				if (mActiveMap != null)
				{
					try
					{
						mActiveMap.mGridCosts = this.costArray;
						mActiveMap.StartSearch();
					}

					catch (System.Threading.ThreadAbortException)
					{
						// Rethrowing an abort ends the loop through the outer handler; any other
						// search error is logged, and the map still goes to m_FinishedMaps.
						throw;
					}
					catch (Exception ex)
					{
						CDralaviaDebug.LogError (ex);
					}
					
					m_FinishedMaps.Add(mActiveMap);
					mActiveMap = null;
				}
				
				HandleLegacyMessages();
				HandleMessages();
				System.Threading.Thread.Sleep(1);
			}
		}
		catch (System.Threading.ThreadAbortException)
		{
			CDralaviaDebug.Log("CDynamicPathfindingThread done");
		}
		catch (Exception ex)
		{
			CDralaviaDebug.LogError(ex);
		}
	}
	/// <summary>
	/// Each map listed here leaves the active list, the finished list, the job pool and every cell
	/// queue. If it was in any of the first three, it goes back to m_CompletedMapPool for CreateMap
	/// to reuse. m_BlockedPathCounts is never null here because it is built before the threads
	/// start.
	/// </summary>
	void HandleMessages()
	{
		lock (m_IgnoreMessages)
		{
			foreach (CDynamicMap activeMap in m_IgnoreMessages)
			{
				bool shouldCreateANewOne = false;
				
				lock (m_AreWeFinished)
				{
					if (m_AreWeFinished.Contains (activeMap))
					{
						m_AreWeFinished.Remove (activeMap);
						shouldCreateANewOne = true;
					}
				}

				if (m_FinishedMaps.Contains(activeMap))
				{
					m_FinishedMaps.Remove(activeMap);
					shouldCreateANewOne = true;
				}
				
				if (m_JobPool.Contains(activeMap))
				{
					m_JobPool.Remove(activeMap);
					shouldCreateANewOne = true;
				}
				
				lock (m_BlockedPathCounts)
				{
					for (int i = 0; i < m_BlockedPathCounts.Length; i++)
					{
						// A loop is used so that every copy of the map is removed from the cell.
						while (m_BlockedPathCounts [i].Contains(activeMap))
						{
							m_BlockedPathCounts [i].Remove (activeMap);
						}
					}
				}

				if (shouldCreateANewOne)
				{
					lock (m_AreWeFinished)
					{
						m_CompletedMapPool.Add (activeMap);
					}
				}
			}
			m_IgnoreMessages.Clear ();
		}
	}

	/// <summary>
	/// Applies the cells reported through SetPathWalkable: a map that blocks a cell joins that
	/// cell's queue in m_BlockedPathCounts, and leaves it when the cell is walkable again.
	/// </summary>
	void HandleLegacyMessages()
	{
		lock (m_BlockedMessages)
		{
			if (m_BlockedPathCounts != null)
			{
				lock (m_BlockedPathCounts)
				{
					foreach (PathChangedMessage message in m_BlockedMessages)
					{
						// For example, with Grid.Height 50, cell (3, 7) uses queue 3 * 50 + 7 =
						// 157.
						List<CDynamicMap> queue = m_BlockedPathCounts[message.pos.x * CEntityManager.Instance.Terrain.Grid.Height + message.pos.y];
						if (message.Walkable)
						{
							queue.Remove(message.myMap);
						}
						else if (!queue.Contains(message.myMap))
						{
							queue.Add(message.myMap);
						}
					}
				}
			}
			m_BlockedMessages.Clear();
		}
	}
	
	/// <summary>
	/// m_Active is cleared before Abort so the loop can also end on its own; each Join waits at
	/// most 100 ms.
	/// </summary>
	protected override void OnRemoveManager()
	{
		m_Instance = null;
		m_Active = false;
		
		base.OnRemoveManager();
		
		CDralaviaDebug.Log ("Stopping Dynamic Worker Threads");
		for (int i = 0; i < m_WorkThread.Length; i++)
		{
			m_WorkThread[i].Abort();
			m_WorkThread[i].Join(100);
		}
		CDralaviaDebug.Log("Dynamic Worker Stopped");
	}
	bool once = true;
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		
		// Setup runs once, on the first update where the entity manager and its terrain exist. The
		// cell queues and costs are built before the workers start.
		if (once)
		{
			if (CEntityManager.Instance != null && CEntityManager.Instance.Terrain != null)
			{
				CGrid g = CEntityManager.Instance.Terrain.Grid;
				once = false;
				CreateMapCounts ();
				InitializeMapArray (g);
				for (int i = 0; i < m_WorkThread.Length; i++)
				{
					
					m_WorkThread [i].Start ();
				}
			}
		}
	}

	/// <summary>
	/// Builds the cost array used by dynamic paths, indexed by [X * Grid.Height + Y].
	/// Land cells cost 1, water cells cost 1 plus 0.1 for every land cell nearby.
	/// </summary>
	/// <param name="_Grid">The grid that we are setting costs for</param>
	void InitializeMapArray (CGrid _Grid)
	{
		// For a water cell, the 5x5 window around it is scanned, with j moving X and i moving Y,
		// and cells off the grid are skipped. A water cell with 3 land cells in the window costs
		// 1.3, and at most 1 + 24 * 0.1 = 3.4.
		costArray = new float[CEntityManager.Instance.Terrain.Grid.Width * CEntityManager.Instance.Terrain.Grid.Height];
		for (int X = 0; X < CEntityManager.Instance.Terrain.Grid.Width; X++)
		{
			for(int Y = 0; Y < CEntityManager.Instance.Terrain.Grid.Height; Y++)
			{
				if (_Grid.IsWater(X, Y) == false)
				{
					costArray[X * _Grid.Height + Y] = 1.0f;
				}
				else
				{
					costArray[X * _Grid.Height + Y] = 1.0f;
					for (int i = -2; i <= 2; i++)
					{
						for (int j = -2; j <= 2; j++)
						{
							if(j+X >= 0
							   && j+X < _Grid.Width
							   && i+Y >=0 
							   && i+Y < _Grid.Height
							   && !_Grid.IsWater(j+X, Y+i))
							{
								costArray[X * _Grid.Height + Y] += .1f;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Each cell gets its own empty list, so HandleLegacyMessages never finds a null queue.
	/// </summary>
	void CreateMapCounts ()
	{
		m_BlockedPathCounts = new List<CDynamicMap>[CEntityManager.Instance.Terrain.Grid.Width * CEntityManager.Instance.Terrain.Grid.Height];
		for (int i = 0; i < m_BlockedPathCounts.Length; i++)
		{
			m_BlockedPathCounts[i] = new List<CDynamicMap>();
		}
	}

	public override void OnDrawGizmos ()
	{
	}
}
