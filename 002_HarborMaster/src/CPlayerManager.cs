/*
 * Keeps the player's resources, levels and harbor caps behind one shared instance, with all state
 * held in the inner record m_r. Resource setters write through to m_r and raise a save flag only
 * when the stored value really changes; each update pass then serializes m_r and hands it to
 * CGameServiceManager.SyncPlayerData. AdjustResourceAmount is the main entry for changes: it
 * applies checked arithmetic, records a KPI and moves the HUD counter. Level, XP, friendship and
 * FP events from m_r are routed to dialogs, KPIs, tracking and the public delegates. Instance
 * stays null until OnAddManager has run, and stream serialization reads and writes m_r as UTF-8
 * JSON.
 */
using System;
using System.IO;
using System.Text;
using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;
using Dralavia.Plugins;
using SimpleJSON;
using UnityEngine;
using KPI = HarborMaster.KPI;

public class CPlayerManager : CSerializableManagerBase
{
	/// <summary>
	/// Set in OnAddManager and reset to null in OnRemoveManager, so Instance returns null outside
	/// that window.
	/// </summary>
	private static CPlayerManager				m_SharedInstance = null;
	/// <summary>
	/// Raised by SetHarborValuesDirty and consumed by the next OnUpdateManager pass, so several
	/// marks in one frame fire delegateHarborValuesChanged only once.
	/// </summary>
	private bool								m_bDirty = false;
	/// <summary>
	/// Raised by the setters only when m_r's value actually changed; the next update pass turns it
	/// into a single sync call.
	/// </summary>
	private bool								m_bSaveDataDirty = false;
    public CDralaviaGenericDelegate<Action>          delegateHarborValuesChanged = null;
    
    /// <summary>
    /// Receives the cause, source uid, resource type and amount in the order
    /// NotifyResourceGenerated gets them.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CRTypes.EResourceGenerationCause, int, CRTypes.EResourceType, int>> OnResourceGenerated = null;

    public CDralaviaGenericDelegate<Action<int>>     OnPlayerLevelUp = null;

    public CDralaviaGenericDelegate<Action<int>>     OnPlayerFriendShipLevelUp = null;

	private readonly CRPlayer					m_r = new CRPlayer();
	
	public CPlayerManager()
	{
	}

    public static CPlayerManager Instance {
        get { return m_SharedInstance; }
    }
    
    /// <summary>
    /// Fires only when IsValid accepts the delegate, so an unset or empty delegate is skipped
    /// without error.
    /// </summary>
    public void NotifyResourceGenerated(CRTypes.EResourceGenerationCause cause, int _srcUid, CRTypes.EResourceType type, int amount) {
        if(CDralaviaGenericDelegate<Action<CRTypes.EResourceGenerationCause, int, CRTypes.EResourceType, int>>.IsValid(OnResourceGenerated)) {
            OnResourceGenerated.Invoke(cause, _srcUid, type, amount);
        }
    }
    
    /// <summary>
    /// Collectable rows are skipped; every other row is reported with its own amount, one
    /// invocation per row.
    /// </summary>
    public void NotifyResourceGenerated(CRTypes.EResourceGenerationCause cause, int _srcUid, CResourceTable resources) {
        for(int i=0; i<resources.GetNumRows(); i++) {
            var row = resources.GetRow(i);
            
            if(row.type != CRTypes.EResourceType.COLLECTABLE) {
                NotifyResourceGenerated(cause, _srcUid, row.type, row.amount);
            }
        }
    }

    public void Clear()
    {
    	m_r.Clear();
    }


    #region CManager

    protected override void OnAddManager()
    {
        base.OnAddManager();
        m_SharedInstance = this;
        // While this stays false, OnUpdateManager returns right after the base call and does none
        // of its own work.
        updatingEnabled = false;   // DO NOT CHANGE
        // Handlers are attached before m_r.Init(), so any of these events raised during Init
        // already reach them.
        m_r.delegateLevelUp += OnLevelUp;
        m_r.delegateXPChanged += OnXPChanged;
        m_r.delegateFriendshipLevelUp += OnFriendshipLevelUp;
        m_r.delegateFPChanged += OnFPChanged;
        m_r.Init();
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        m_r.delegateXPChanged -= OnXPChanged;
        m_r.delegateLevelUp -= OnLevelUp;

        // Cleared after the handlers are detached; later reads of Instance return null.
        m_SharedInstance = null;
    }
    
    #endregion
    #region Player Gameflow Methods
    
    public void CalculateOfflineProgress(CSignInData _data) {
        // Only the energy spawner catches up, measured from the sign-in's last update time.
        m_r.energySpawner.CalculateOfflineProgress(_data.timeLastUpdate);
    }

    /// <summary>
    /// The amount is read before and after the write, so the reported difference reflects clamping:
    /// Coal 90 with CoalMax 100 and aValue 30 ends at 100, and the KPI and HUD get +10, not +30. An
    /// overflow throws before the assignment, so the value stays unchanged and neither KPI nor HUD
    /// is touched. For an unsupported type both reads give -1, so the difference is 0 and the HUD
    /// is skipped, while a given KPI is still added.
    /// </summary>
    public void AdjustResourceAmount(CRTypes.EResourceType aType, int aValue, bool _bAutoUpdateHUD, KPI.CResourceKPI _kpi) {
        try {
            var currentAmount = GetResourceAmount(aType);
            switch(aType) {
            	case CRTypes.EResourceType.ENERGY:	Energy = checked(Energy+aValue);	break;
                case CRTypes.EResourceType.VC:       VC = checked(VC+aValue);           break;
                case CRTypes.EResourceType.RC:       RC = checked(RC+aValue);           break;
                case CRTypes.EResourceType.XP:       XP = checked(XP+aValue);           break;
                case CRTypes.EResourceType.COAL: 	 Coal = checked(Coal+aValue); 		break;
                case CRTypes.EResourceType.WOOD: 	 Wood = checked(Wood+aValue); 		break;
                case CRTypes.EResourceType.OIL: 	 Oil = checked(Oil+aValue); 		break;
                case CRTypes.EResourceType.ORE: 	 Ore = checked(Ore+aValue); 		break;
                case CRTypes.EResourceType.FP:       FP = checked(FP+aValue);           break;
                case CRTypes.EResourceType.COLLECTABLE:
                case CRTypes.EResourceType.TIME:
                default: CDralaviaDebug.LogWarning("Called AdjustAmount() for unsupported resource type: "+aType);   break;
            }
            
            var newAmount = GetResourceAmount(aType);
            var reallyAdded = checked(newAmount-currentAmount);
            
            if(_kpi != null) {
                _kpi.resourceType = aType;
                _kpi.oldvalue = currentAmount;
                _kpi.difference = reallyAdded;
                CKPIManager.Instance.AddKPI(_kpi);
            }

            if (_bAutoUpdateHUD)
            {
                if (CMainGUI.currentInstance != null && reallyAdded!=0)
                {
                    CMainGUI.currentInstance.AdjustResourceAmount(aType, reallyAdded);
                }
            }
            
        } catch(OverflowException) {
            CDralaviaDebug.LogError("AdjustResourceAmount denied: Overflow: "+aType+" "+aValue);
        }
    }

    /// <summary>
    /// Collectables go to the inventory by sign: positive amounts are added, negative ones removed
    /// as their absolute value, and zero does nothing. Every other item goes through the
    /// single-type overload, and the same _kpi object is passed to each item.
    /// </summary>
    public void AdjustResourceAmount(CResourceTable table, bool updateHUD, KPI.CResourceKPI _kpi) {
        var items = table.GenerateResourceItems();
        
        for(var i=0; i<items.Count; i++) {
            var item = items[i];

            if(item.type == CRTypes.EResourceType.COLLECTABLE) {
                if(item.amount > 0) {
                    CInventoryManager.Instance.Inventory.AddItem(item.subResourceType, item.amount, _kpi);
                }
                else if(item.amount < 0) {
                    CInventoryManager.Instance.Inventory.RemoveItem(item.subResourceType, -item.amount, _kpi);
                }
            }
            else {
                AdjustResourceAmount(item.type, item.amount, updateHUD, _kpi);
            }

        }
    }

    /// <summary>
    /// COLLECTABLE, TIME and any other unlisted type give -1.
    /// </summary>
    public int GetResourceAmount(CRTypes.EResourceType aType) {
        switch(aType) {
            case CRTypes.EResourceType.ENERGY: return Energy;
            case CRTypes.EResourceType.VC:       return VC;
            case CRTypes.EResourceType.RC:       return RC;
            case CRTypes.EResourceType.XP:       return XP;
            case CRTypes.EResourceType.COAL:     return Coal;
            case CRTypes.EResourceType.WOOD:     return Wood;
            case CRTypes.EResourceType.OIL:      return Oil;
            case CRTypes.EResourceType.ORE:      return Ore;
            case CRTypes.EResourceType.FP:       return FP;
            case CRTypes.EResourceType.COLLECTABLE:
            case CRTypes.EResourceType.TIME:
            default: break;
        }

        return -1;
    }

    /// <summary>
    /// Only the four storage goods have a limit; every other type gives -1.
    /// </summary>
    public int GetResourceLimit(CRTypes.EResourceType aType) {
        switch(aType) {
            case CRTypes.EResourceType.COAL:     return CoalMax;
            case CRTypes.EResourceType.WOOD:     return WoodMax;
            case CRTypes.EResourceType.OIL:      return OilMax;
            case CRTypes.EResourceType.ORE:      return OreMax;

            default: break;
        }

        return -1;
    }
	
	/// <summary>
	/// Builds a table of shortfalls only: needing 50 wood while holding 30 adds a WOOD row of 20,
	/// and an empty result means every row is covered.
	/// </summary>
	public CResourceTable CheckResources(CResourceTable _resourceTable) {
		var NeededItems = new CResourceTable();
		for(var _index = 0; _index < _resourceTable.GetNumRows(); _index++) {
			var _res = _resourceTable.GetRow(_index);

			var _shortBy = _res.amount - GetResourceAmount(_res.type);
			if (_shortBy > 0) {
				NeededItems.AddRow(new CResourceTable.CTableRow(_res.type, _shortBy));
			}
		}
		
	    return NeededItems;
	}

    /// <summary>
    /// Each row takes away the minimum of its amount range, always with a HUD update: a minimum of
    /// 25 becomes an adjustment of -25.
    /// </summary>
    public void ConsumeResources(CResourceTable _resourceTable, KPI.CResourceKPI _kpi) {
        for(var i=0; i<_resourceTable.GetNumRows(); i++) {
            var row = _resourceTable.GetRow(i);

            AdjustResourceAmount(row.type, ((int)-row.amountRange.min), true, _kpi);
        }
    }

    public float GetHarborValueFloat(CRTypes.EHarborValue _harborValue) {
		return m_r.GetHarborValueCapFloat(_harborValue);
	}
    #endregion
    #region Public Properties

    /// <summary>
    /// The dirty check compares m_r's value after the write, so setting the same value causes no
    /// sync.
    /// </summary>
    public int VC { 
    	get { return m_r.VC; }
    	set{
            var cur = m_r.VC;
            m_r.VC = value;
            if(m_r.VC != cur) {
                m_bSaveDataDirty = true;
            }
	   } 
    }
    
    public int RC { 
    	get { return m_r.RC; }
    	set {
            var cur = m_r.RC;
            m_r.RC = value;
            if(m_r.RC != cur) {
                m_bSaveDataDirty = true;
            }
        } 
    }
    
    public int XP { 
    	get { return m_r.XP; }
    	set {
            var cur = m_r.XP;
            m_r.XP = value;
            if(m_r.XP != cur) {
                m_bSaveDataDirty = true;
            }
        } 
    }
    
    public int FP { 
    	get { return m_r.FP; }
    	set {
            var cur = m_r.FP;
            m_r.FP = value;
            if(m_r.FP != cur) {
                m_bSaveDataDirty = true;
            }
        } 
    }
    
    /// <summary>
    /// The value is clamped to 0..EnergyMax. With EnergyMax 30 and Energy 30, spending 5 leaves 25,
    /// and since the old value was full the spawner interval restarts. Adding more while already at
    /// 30 clamps back to 30, counts as no change and does nothing.
    /// </summary>
    public int Energy {
        get { return m_r.Energy; }
        set {
            var cur = m_r.Energy;
            m_r.Energy = value;
            m_r.Energy = Mathf.Clamp(m_r.Energy, 0, EnergyMax);
            if(m_r.Energy != cur) {
                m_bSaveDataDirty = true;

                if(cur == EnergyMax) {
                    m_r.energySpawner.ResetInterval();
                }
            }
        }
    }
    
    public int Level {
        get { return m_r.Level; }
    }

    public int FriendshipLevel {
        get { return m_r.FriendshipLevel; }
    }

	public int Coal  {
		get { return m_r.Coal; }
		set {
			var _org = m_r.Coal;
			// The clamp happens only on set, so a lowered CoalMax does not shrink a stored amount
			// until the next write; the same holds for Wood, Oil and Ore.
			m_r.Coal = Mathf.Clamp(value, 0, CoalMax);
			if(m_r.Coal != _org) {
				m_bSaveDataDirty = true;
			}
		}
	}

	public int Wood  {
		get { return m_r.Wood; }
		set {
			var _org = m_r.Wood;
			m_r.Wood = Mathf.Clamp(value, 0, WoodMax);
			if(m_r.Wood != _org) {
				m_bSaveDataDirty = true;
			}
		}
	}

    public int Oil {
		get { return m_r.Oil; }
		set {
			var _org = m_r.Oil;
			m_r.Oil = Mathf.Clamp(value, 0, OilMax);
			if(m_r.Oil != _org) {
				m_bSaveDataDirty = true;
			}
		}
	}
	
	public int Ore {
		get { return m_r.Ore; }
		set {
			var _org = m_r.Ore;
			m_r.Ore = Mathf.Clamp(value, 0, OreMax);
			if(m_r.Ore != _org) {
				m_bSaveDataDirty = true;
			}
		}
	}

    public int GetXPLackingToNextLevel() {
        // Read straight from the XP level record: the XP needed for this level minus the XP earned
        // within it.
        return m_r.m_PlayerXPLevel.XpNeededThisLevel - m_r.m_PlayerXPLevel.XpThisLevel;
    }
    
    public float GetXPPercentLevelDone() {
        return m_r.m_PlayerXPLevel.PercentLevelDone;
    }
    
    public float GetFPPercentLevelDone() {
        return m_r.m_PlayerFPLevel.PercentLevelDone;
    }
    
    // Current Harbor Values -----------------------------------

    public int EnergyMax {
        // The caps come from m_r's harbor value table and feed the clamps in Energy and the
        // storage setters.
        get { return m_r.GetHarborValueCap(CRTypes.EHarborValue.MAXENERGY); }
    }
    
    public float ShipSpeedFactor {
        get { return m_r.GetHarborValueCapFloat(CRTypes.EHarborValue.SHIPSPEEDFACTOR); }
    }
    
    public int OreMax {
           get { return m_r.GetHarborValueCap(CRTypes.EHarborValue.STORAGE_ORE); }
    }
      
    public int CoalMax {
           get { return m_r.GetHarborValueCap(CRTypes.EHarborValue.STORAGE_COAL); }
    }
      
    public int WoodMax {
           get { return m_r.GetHarborValueCap(CRTypes.EHarborValue.STORAGE_WOOD); }
    }
    public int OilMax {
           get { return m_r.GetHarborValueCap(CRTypes.EHarborValue.STORAGE_OIL); }
    }
    
    public float TouristFactor {
        get { return m_r.GetHarborValueCapFloat(CRTypes.EHarborValue.TOURISTSFACTOR); }
    }

    public float IndustryFactor {
        get { return m_r.GetHarborValueCapFloat(CRTypes.EHarborValue.INDUSTRYFACTOR); }
    }


    #endregion

    public void SetHarborValuesDirty()
    {
        // While a foreign harbor is loaded, both m_r and the local flag are left untouched, so no
        // change event follows.
        if (CEntityManager.Instance.isForeignHarborLoaded == false) { // No values-refresh when a visit is on
            m_r.SetHarborValuesDirty();
            m_bDirty = true;
        }
    }

	protected override void OnUpdateManager(float aTimeElapsed) {
        base.OnUpdateManager(aTimeElapsed);
        if (!updatingEnabled) return;
        
		if(m_bDirty) {
			// Cleared before the delegate runs, so a handler that marks values dirty again is
			// picked up on the next pass instead of being lost.
			m_bDirty = false;

            // Guards both an unset delegate and one whose Valid is false.
            if(delegateHarborValuesChanged != null) {
                if(delegateHarborValuesChanged.Valid) {
                    delegateHarborValuesChanged.Invoke();
                }
            }
		}

		m_r.energySpawner.Update(); // must be update after the bDirty-Check

		// Sends at most one sync per update pass, however many setters changed values since the
		// last one.
		if (m_bSaveDataDirty) {
			var sp = m_r.Serialize();
            CGameServiceManager.Instance.SyncPlayerData(sp);
			m_bSaveDataDirty = false;
		}
	}


	/// <summary>
	/// Goes through Instance rather than this, so it relies on the shared instance being set.
	/// </summary>
	private void OnLevelUp() {
        Instance.SetHarborValuesDirty();

        // Refills energy to the cap: Energy 12 with EnergyMax 30 adds 18, logged under the
        // level-up reason and shown on the HUD.
        Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, Instance.EnergyMax - Instance.Energy, true, new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_LEVELUP));

        var kpi = new CLevelupKPI(m_r.Level);
        CKPIManager.Instance.AddKPI(kpi);

        // The dialog is shown only when a main GUI exists; KPI, tracking and the delegate run
        // either way.
        if(CMainGUI.currentInstance != null) {
            CDialogHelper.ShowLevelupDialog(m_r.Level);
        }

        if(CMobileAppTrackingManager.Instance != null) {
            CMobileAppTrackingManager.Instance.TrackEvent(EMobileAppTrackingEvent.LevelUp, m_r.Level);
        }

        // Passes the level already stored in m_r.
        if(CDralaviaGenericDelegate<Action<int>>.IsValid(OnPlayerLevelUp)) {
            OnPlayerLevelUp.Invoke(m_r.Level);
        }
	}

    private void OnXPChanged(int _value, float _percent) {
        if(CMainGUI.currentInstance != null) {
            CMainGUI.currentInstance.SetLevelXPBarPercentage(_percent);
        }
    }

    /// <summary>
    /// Same routing as OnLevelUp, minus the energy refill and the tracking event.
    /// </summary>
    private void OnFriendshipLevelUp() {
        if(CMainGUI.currentInstance != null) {
            CDialogHelper.ShowFriendshipLevelupDialog(m_r.FriendshipLevel);
        }

        var kpi = new CFriendshipLevelupKPI(m_r.FriendshipLevel);
        CKPIManager.Instance.AddKPI(kpi);

        if(CDralaviaGenericDelegate<Action<int>>.IsValid(OnPlayerFriendShipLevelUp)) {
            OnPlayerFriendShipLevelUp.Invoke(m_r.FriendshipLevel);
        }
    }

    private void OnFPChanged(int _value, float _percent)
    {
        if (CMainGUI.currentInstance != null) {
            CMainGUI.currentInstance.SetLevelFPBarPercentage(_percent);
        }
    }


    /// <summary>
    /// The StreamWriter is flushed but not disposed, so the text reaches the stream while the
    /// caller's stream stays open.
    /// </summary>
    public override void OnSerialize(Stream _Stream)
	{
		var sp = Serialize();
        var data = sp.ToJSON();
        var sw = new StreamWriter(_Stream, Encoding.UTF8);
        sw.Write(data.ToString());
        sw.Flush();
	}

    public CSerializedPlayer Serialize()
    {
        return m_r.Serialize();
    }

	/// <summary>
	/// Reads the whole stream as UTF-8 text, parses it as JSON and hands the result to the record
	/// overload.
	/// </summary>
	public override void OnDeSerialize(Stream _Stream)
	{
        var sr = new StreamReader(_Stream, Encoding.UTF8);
        var initData = JSON.Parse(sr.ReadToEnd());
        OnDeSerialize(new CSerializedPlayer(initData));
    }


    /// <summary>
    /// Replaces m_r's state from the data without raising the save flag, so loading by itself
    /// causes no sync.
    /// </summary>
    public void OnDeSerialize(CSerializedPlayer _data)
    {
        m_r.DeSerialize(_data);
    }
    
}
