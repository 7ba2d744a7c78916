/*
 * Keeps a lazily created singleton registry of CDralaviaManagerBase subsystems and fans out the
 * Unity callbacks that CDralaviaMasterManagerUpdater forwards to it. AddManager creates, names and
 * registers a manager, then calls its OnAddManager; removal calls OnRemoveManager before dropping
 * it. Update, late update, focus and pause passes copy the list into the shared mUpdateList and
 * iterate that snapshot, with per-entry flags switching update and late update. In the editor, a
 * one-time reflection scan maps manager types to their editor types.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class CDralaviaMasterManager
{
 	/// <summary>
 	/// Pairs a manager with its update switches; both start enabled and are changed only through
 	/// the Enable* methods.
 	/// </summary>
 	public class CManagerEntry
	{
		public bool					m_UpdateActive;
		public bool					m_LateUpdateActive;
        public CDralaviaManagerBase		m_Manager;

		public CManagerEntry( CDralaviaManagerBase _Manager ) { m_Manager = _Manager; m_UpdateActive = true; m_LateUpdateActive = true; }
	};
	
	/// <summary>
	/// Reused by the update, late update, focus and pause passes; CopyTo throws ArgumentException
	/// once more than 64 managers are registered when one of them runs.
	/// </summary>
	CManagerEntry[]						mUpdateList = new CManagerEntry[ 64 ];
    private List<CManagerEntry>			mManagers = new List<CManagerEntry>();


    // singleton stuff
    protected static CDralaviaMasterManager instance = null;

    /// <summary>
    /// The first access creates the instance and, in play mode, spawns the updater GameObject that
    /// drives its callbacks.
    /// </summary>
    public static CDralaviaMasterManager Instance
    {
        get
        {
			if ( instance == null ) 
			{ 
				instance = new CDralaviaMasterManager();
				EnsureEveryoneGetsUpdated();
			}
            return instance;
        }
    }
	
	public void OnApplicationQuit( )
	{
        CDralaviaDebug.Log("CDralaviaMasterManager() On application quit caught removing all managers!");
		DestroyAllManagers();
	}

    private static void EnsureEveryoneGetsUpdated()
    {
        //we need to find or create our GO which gets around the fact that MM cannot get updated like a MonoBehaviour
        if (GameObject.Find("MasterManagerUpdater") == null && Application.isPlaying)
        {
            GameObject updaterGO = new GameObject(CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
            updaterGO.AddComponent<CDralaviaMasterManagerUpdater>();
        }
    }

	// manager management
    public T AddManager< T >( string aManagerName ) where T : CDralaviaManagerBase, new()
    {
		// Name and editor type are set, and the entry is listed, before OnAddManager runs, so the
		// hook can read its own Name and be found by Get. Duplicate names are accepted; lookups
		// return the earliest added.
		T manager = new T( );
		
		CDralaviaDebug.Log( "Adding manager: " + manager + " as \"" + aManagerName + "\"" );
        
		manager.Name = aManagerName;
		manager.m_EditorType = EditEditorType( manager.GetType() );
		mManagers.Add( new CManagerEntry( manager ) );
		manager.OnAddManager( );
		
        return manager;
    }

	public CDralaviaManagerBase Get( string aManagerName )
	{
		// A null name is logged, then the lookup continues as the unnamed form and returns the
		// first registered manager.
		if ( aManagerName == null )
		{
            CDralaviaDebug.LogError("CDralaviaMasterManager::Get() invalid parameter!");
		}
		return Get< CDralaviaManagerBase >( aManagerName );
	}

    public T Get<T>() where T : CDralaviaManagerBase
    {
        return Get<T>( null );
    }

    public T Get<T>(string aManagerName) where T : CDralaviaManagerBase
    {
		foreach (CManagerEntry entry in mManagers)
		{
            // Matches subclasses too, so Get<CDralaviaManagerBase>() returns the first manager of
            // any type.
            if ((entry.m_Manager as T) != null)
			{
				if (aManagerName == null)
				{
					return (entry.m_Manager as T);
				}
				else
				{
					if (entry.m_Manager.Name == aManagerName)
					{
						return (entry.m_Manager as T);
					}
				}
			}
		}
		return null;
    }

	/// <summary>
	/// Unlike Get&lt;T&gt;, this compares exact runtime types, so a subclass of _T does not match;
	/// a null name returns the first entry of that type.
	/// </summary>
	public CManagerEntry GetManagerEntry( Type _T, string aManagerName )
	{
		foreach( CManagerEntry entry in mManagers )
		{
			if ( entry.m_Manager.GetType( ) == _T )
			{
				if ( aManagerName == null )
				{
					 return entry;
				}
				else
				{
					if ( entry.m_Manager.Name == aManagerName )
					{
						return entry;
					}
				}
			}
		}
		return null;
	}

    public bool RemoveManager(string aManagerName)
    {
        foreach (CManagerEntry entry in mManagers)
        {
            if (entry.m_Manager.Name == aManagerName)
            {
                string debugString = "Removing manager: \"" + entry.m_Manager.Name + "\"";
                CDralaviaDebug.Log(debugString);
                // OnRemoveManager runs while the manager is still listed; returning right after
                // Remove keeps the foreach from continuing over the modified list. Only the first
                // manager with that name is removed.
                entry.m_Manager.OnRemoveManager();
                mManagers.Remove(entry);
				return true;
            }
        }
		return false;
    }

    public void DestroyAllManagers()
    {
		// Managers are torn down newest first, the reverse of registration order, and the list is
		// cleared only after every hook has run.
		for ( int i = mManagers.Count - 1; i >= 0; i-- )
		{
			mManagers[ i ].m_Manager.OnRemoveManager( );
			continue;
		}
        mManagers.Clear();
    }

	public List<CManagerEntry> Managers
	{
		get { return mManagers; }
		set { mManagers = value; }	
	}

	// update
	public void OnUpdate( )
	{
		float timeElapsed = CUtils.UpdateTimer( );
        OnUpdate( timeElapsed );
	}
	
    public void OnUpdate(float timeElapsed)
    {
        // call all manager update methods here
        if (mManagers != null)
        {
			// Count is read before copying, so a manager added or removed by a callback does not
			// change this pass: a removed manager still gets this frame's update and a new one
			// waits for the next frame.
			int count = mManagers.Count;
			mManagers.CopyTo( mUpdateList, 0 );
			
            for (int i = 0; i < count; i++)
            {
				CManagerEntry entry = mUpdateList[ i ];
				if ( entry.m_UpdateActive )
				{
					entry.m_Manager.OnUpdateManager( timeElapsed );
				}
			}
        }
    }

    // late update
    public void OnLateUpdate()
    {
        // call all manager update methods here
        if (mManagers != null)
        {
			int count = mManagers.Count;
			mManagers.CopyTo( mUpdateList, 0 );
			
            for (int i = 0; i < count; i++)
            {
				if ( mUpdateList[ i ].m_LateUpdateActive )
				{
					mUpdateList[ i ].m_Manager.OnLateUpdateManager( );
				}
			}
        }
    }
	
	public void OnDrawGizmos( )
	{
		if ( mManagers != null )
        {
			int count = mManagers.Count;
            // Allocates an array of the exact size, so this pass has no 64-entry limit; drawing
            // follows each entry's late-update flag.
            CManagerEntry[] lUpdateList = new CManagerEntry[mManagers.Count];
			mManagers.CopyTo( lUpdateList, 0 );
			
            for (int i = 0; i < count; i++)
            {
				if ( lUpdateList[ i ].m_LateUpdateActive )
				{
					lUpdateList[ i ].m_Manager.OnDrawGizmos( );
				}
			}
        }
	}

    private static List<KeyValuePair<System.Type, System.Type>> editorMap = null;
    private System.Type EditEditorType(System.Type manager)
    {
        // Outside the editor no reflection happens and every manager's m_EditorType stays null.
        if (!CDralaviaAppInfo.IsInEditor())
            return null;
        if (editorMap == null)
        {
            // Built once into a static field from the assemblies loaded at that moment; in the
            // lookup below the first editor type registered for a manager type wins.
            editorMap = new List<KeyValuePair<System.Type, Type>>(32);

            Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                Type[] types = assembly.GetTypes();
                foreach (Type type in types)
                {
                    object[] attributes = type.GetCustomAttributes(true);
                    foreach (Attribute att in attributes)
                    {
                        dralaviaCustomManagerEditorAttributes editorAtt = att as dralaviaCustomManagerEditorAttributes;
                        if (editorAtt != null)
                        {
                            editorMap.Add(new KeyValuePair<System.Type, System.Type>(editorAtt.IsEditorFor, type));
                        }
                    }
                }
            }
        }

        foreach (KeyValuePair<System.Type, System.Type> entry in editorMap)
        {
            if (entry.Key == manager)
            {
                return entry.Value;
            }
        }
        return null;
    }

    public void OnApplicationFocus(bool _Focus)
    {
		System.Console.Out.Flush( );
		
		// Managers receive focus changes regardless of their update flags; the late delegate fires
		// only after all of them, and only when set and Valid.
		if ( mManagers != null )
        {
			int count = mManagers.Count;
			mManagers.CopyTo( mUpdateList, 0 );
			
            for (int i = 0; i < count; i++)
            {
                mUpdateList[i].m_Manager.OnApplicationFocus(_Focus);
            }
        }

        if (OnLateApplicationFocusChanged != null && OnLateApplicationFocusChanged.Valid)
        {
            OnLateApplicationFocusChanged.fire(_Focus);
        }
    }
    private CDralaviaGenericDelegate<System.Action<bool>> mLateApplicationFocusChanged;
    public CDralaviaGenericDelegate<System.Action<bool>> OnLateApplicationFocusChanged
    {
        get { return mLateApplicationFocusChanged; }
        set { mLateApplicationFocusChanged = value; }
    }

    public void OnApplicationPause(bool _PauseStatus)
    {
        System.Console.WriteLine("OnApplicationPause Begin: " + _PauseStatus);
        System.Console.Out.Flush();
        CDralaviaDebug.Log("OnApplicationPause Begin: " + _PauseStatus);
        if (mManagers != null)
        {
            int count = mManagers.Count;
            mManagers.CopyTo(mUpdateList, 0);

            for (int i = 0; i < count; i++)
            {
                mUpdateList[i].m_Manager.OnApplicationPause(_PauseStatus);
            }
        }
        CDralaviaDebug.Log("OnApplicationPause End");
    }

	public void EnableUpdateForAllManagers( bool _bEnable )
	{
		foreach ( CManagerEntry entry in mManagers )
		{
			entry.m_UpdateActive = _bEnable;
		}
	}

	public void EnableLateUpdateForAllManagers( bool _bEnable )
	{
		foreach ( CManagerEntry entry in mManagers )
		{
			entry.m_LateUpdateActive = _bEnable;
		}
	}

	public void EnableUpdateForManager( Type _T, bool _bEnable )
	{
		// Only the first manager of exactly type _T is changed; if none exists, setting the flag
		// on the null entry throws NullReferenceException.
		CManagerEntry entry = GetManagerEntry( _T, null );
		CDralaviaDebug.Assert( entry != null );
		entry.m_UpdateActive = _bEnable;
	}

	public void EnableLateUpdateForManager( Type _T, bool _bEnable )
	{
		CManagerEntry entry = GetManagerEntry( _T, null );
		CDralaviaDebug.Assert( entry != null );
		entry.m_LateUpdateActive = _bEnable;
	}
}
