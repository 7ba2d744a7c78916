using UnityEngine;

/// <summary>
/// Base of all subsystems driven by CDralaviaMasterManager; every hook defaults to doing nothing.
/// </summary>
public class CDralaviaManagerBase
{
	private string mName;
	public string Name
	{
		get { return mName; }
		set { mName = value; }
	}

	/// <summary>
	/// Set by AddManager; null outside the editor or when no editor type is registered.
	/// </summary>
	public System.Type m_EditorType;

	protected internal virtual void OnAddManager( )
	{ }

	protected internal virtual void OnRemoveManager( )
	{ }

	protected internal virtual void OnUpdateManager( float aTimeElapsed )
	{ }

	protected internal virtual void OnLateUpdateManager( )
	{ }

	public virtual void OnApplicationQuit( )
	{ }
	
	public virtual void OnDrawGizmos( )
	{ }
	
	protected internal virtual void OnApplicationFocus( bool _Focus )
	{ }
	
	protected internal virtual void OnApplicationPause( bool _PauseStatus )
	{ }
}
