/*
 * Keeps a single CHarbor behind a static Instance. It exposes the harbor's grid level, name and
 * excavatable spawner, and relays the harbor's change events to public delegates. Instance is set
 * in OnAddManager and cleared in OnRemoveManager, so it is null outside that span. Setting
 * GridLevel or HarborName marks the harbor for syncing, and the next update with updating enabled
 * serializes it and sends it to the game service. Stream persistence writes and reads the same
 * serialized harbor as UTF-8 JSON text.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;
using Dralavia.Xml;
using HarborMaster;
using SimpleJSON;

public class CHarborManager : CSerializableManagerBase 
{
	
	//singleton
	private static CHarborManager msInstance;
    
	private bool m_TimeListenerAdded;
    
	public CDralaviaGenericDelegate<Action<int, int>> GridLevelChanged;
	public CDralaviaGenericDelegate<Action<string>> HarborNameChanged;
	/// <summary>
	/// Set by the GridLevel and HarborName setters and cleared after a sync. Several changes
	/// between updates therefore produce a single sync.
	/// </summary>
	private bool m_bMustSaveDueToHarborChange;
	
	private CHarbor mHarbor = new CHarbor();
	
  
	public CHarborManager()
	{

	}

    public void Clear()
	{
		mHarbor.Clear();
    }

    public static CHarborManager Instance
	{
		get
		{		
			return msInstance;		
		}
        
	}
    
	protected override void OnAddManager()
	{
		base.OnAddManager();
	
		msInstance = this;
		
		// Updating starts disabled, so spawner updates and syncs wait until something enables it.
		updatingEnabled = false;

        // The harbor's own events are forwarded to GridLevelChanged and HarborNameChanged through
        // these handlers.
        mHarbor.delegateGridLevelChanged += new Action<int, int>(OnGridLevelChanged);
        mHarbor.delegateHarborNameChanged += new Action<string>(OnHarborNameChanged);

        mHarbor.Clear();

        
	}
	
	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		
		// Removal uses new delegate instances, which C# matches to the added ones by target and
		// method.
		mHarbor.delegateGridLevelChanged -= new Action<int, int>(OnGridLevelChanged);
        mHarbor.delegateHarborNameChanged -= new Action<string>(OnHarborNameChanged);
        
		msInstance = null;
	}
    
	public void CalculateOfflineProgress(CSignInData _data)
	{
		mHarbor.excavatableSpawner.CalculateOfflineProgress(_data.timeLastLogin);
	}
    
	public bool excavatableSpawnEnabled
	{
		get
		{
			return mHarbor.excavatableSpawner.m_Enabled;
		}
        
		set
		{
			mHarbor.excavatableSpawner.m_Enabled = value;
		}
        
	}
    
	public int GridLevel
	{
		get
		{
			return mHarbor.GridLevel;
		}
		set 
		{
			mHarbor.GridLevel = value;
			m_bMustSaveDueToHarborChange = true;
		}
	}
	
	public string HarborName
	{
		get
		{
			return mHarbor.HarborName;
		}
		set 
		{
			mHarbor.HarborName = value;
			m_bMustSaveDueToHarborChange = true;
		}
	}
    
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		
		// Registered once, on the first update, and before the updatingEnabled check, so this
		// happens even while updating is disabled.
		if(!m_TimeListenerAdded)
		{
			m_TimeListenerAdded = true;
			CEntityManager.Instance.AddOnGridChanged(OnTimeListener);
		}
		
		if (!updatingEnabled)
			return;
        
        
		//update the random excavatable spawner
		mHarbor.excavatableSpawner.Update();
        
		// Checked only while updating is enabled. Changes made while disabled stay flagged and are
		// synced after updating resumes.
		if (m_bMustSaveDueToHarborChange)
		{
			CSerializedHarbor serializedHarbor = mHarbor.Serialize();
			CGameServiceManager.Instance.SyncHarborData(serializedHarbor);
			m_bMustSaveDueToHarborChange = false;
		}
    }
    
    //delegiert an fassade
	void OnGridLevelChanged(int newLevel,int oldLevel)
	{
		// Subscribers are invoked only when IsValid accepts the delegate, with the arguments
		// passed on in new-then-old order.
		if(CDralaviaGenericDelegate<Action<int, int>>.IsValid(GridLevelChanged))
		{
			GridLevelChanged.Invoke(newLevel, oldLevel);
		}
	}
	void OnHarborNameChanged(string newName)
	{
		if(CDralaviaGenericDelegate<Action<string>>.IsValid(HarborNameChanged))
		{
			HarborNameChanged.Invoke(newName);
		}	
	}
	//Grid change listener registered with CEntityManager
	void OnTimeListener()
	{
	

	}
    
    #region SERIALIZE
	
 

    public override void OnSerialize(Stream _Stream)
    {
    	CSerializedHarbor harborData = this.Serialize();
    	SimpleJSON.JSONNode json = harborData.ToJSON();
    	
    	// The writer is flushed but not disposed, so the JSON text reaches _Stream and the stream
    	// is not closed here.
    	StreamWriter writer = new StreamWriter(_Stream,Encoding.UTF8);
    	writer.Write(json.ToString());
    	writer.Flush();
    }

	public CSerializedHarbor Serialize()
	{
		CSerializedHarbor harborData = mHarbor.Serialize();
		
		return harborData;
	}
    
    /// <summary>
    /// Reads the whole stream as UTF-8, parses the JSON into a CSerializedHarbor, and hands it to
    /// the overload below, which loads it into the harbor.
    /// </summary>
    public override void OnDeSerialize(Stream _Stream)
    {
    	StreamReader reader = new StreamReader(_Stream, Encoding.UTF8);
    	
    	string jsonString = reader.ReadToEnd();
    	JSONNode json = JSON.Parse(jsonString);
    	CSerializedHarbor harborData = new CSerializedHarbor(json);
    	
    	this.OnDeSerialize(harborData);
	}
    
    public void OnDeSerialize(CSerializedHarbor _data)
    {
    	mHarbor.DeSerialize(_data);
	}
	
	
	
	
    #endregion
}
