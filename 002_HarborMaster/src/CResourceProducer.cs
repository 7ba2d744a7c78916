/*
 * Runs a building's production cycle, turning player energy and resources into output items.
 * TryStartProduction checks and pays the input costs, then restarts the cycle. The overridden
 * OnStarted, OnFinished and OnClaim hooks play the configured sounds. OnClaim also generates the
 * output items, scales them by efficiency and grants them to the player or the inventory. Costs,
 * outputs and sound ids come from a producer description through FromDescription, and efficiency
 * is saved to and restored from the serialized producer's userdata1.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;

public class CResourceProducer : CRProducerBase 
{
	// Sent to interested parties to let them know we created new items
	public CDralaviaGenericDelegate<System.Action<CResourceProducer/*producer*/, List<CResourceItemData>/*ItemsProduced*/>> delegateResourcesSpawned;

	protected CResourceTable 	m_inTable;
	protected CResourceTable 	m_outTable;
	
	public CResourceTable inTable { get { return m_inTable; } }
	public CResourceTable outTable { get { return m_outTable; } }
	
	/// <summary>
	/// Multiplier applied to each produced item except COLLECTABLE and XP; it is persisted in
	/// userdata1.
	/// </summary>
	public float				efficiency;
	
	/// <summary>
	/// Energy paid per start; a value of zero or less skips both the check and the deduction.
	/// </summary>
	public int					energyCost;

	//////////////////////////////////////////////////////////////////
	protected string m_claimSfxId;
	protected string m_startSfxId;
	protected string m_finishedSfxId;

	//////////////////////////////////////////////////////////////////
	protected override void OnInit()
	{
		m_bUseProgressBar = true;
		base.OnInit();
	}	

	//////////////////////////////////////////////////////////////////
	public override void DeInit()
	{
		// Cleared before base teardown so that no listener is called for a deinitialised producer.
		if (delegateResourcesSpawned != null) { delegateResourcesSpawned.Clear(); }
		base.DeInit();
	}
	
	//////////////////////////////////////////////////////////////////
	// called when the player wants to start building.
	public virtual bool TryStartProduction()
	{
		// check for energy first
		if (energyCost > 0)
		{
			// Both checks run before anything is deducted, so a false return leaves energy and
			// resources untouched.
			if (CPlayerManager.Instance.Energy < energyCost)
			{
				CDialogHelper.ShowCannotConstructDialog(new CanConstructResultInfo(CanConstructResult.NotEnoughEnergy));
				return false;
			}
		}
		
		if (inTable != null)
		{
			// CheckResources returns the rows the player lacks; any such row refuses the start,
			// and those rows are shown to the player.
			CResourceTable tableMissing = CPlayerManager.Instance.CheckResources(inTable);
			if (tableMissing.HasRows())
			{
				CDialogHelper.ShowLackingResourcesDialog(tableMissing);
				return false;
			}
		}
		
		// This hook runs after both checks pass but before any cost is paid.
		PreStartProduction();
		
		if (energyCost > 0)
		{
			CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, -energyCost, true, new CResourceKPI(EKPIReason.REASON_PRODUCTION, this.uid, this.Owner.EntityId));
		}
		
		// consume resources
		if (inTable != null)
		{
			CPlayerManager.Instance.ConsumeResources(inTable, new CResourceKPI(EKPIReason.REASON_PRODUCTION, this.uid, this.Owner.EntityId));
		}
		
		Restart();
		return true;
	}
	
	//////////////////////////////////////////////////////////////////
	// for overriding start sequence
	protected virtual void PreStartProduction() { }

	//////////////////////////////////////////////////////////////////
	// apply parameters.
	public override void FromDescription(CProducerDescription _Desc)
	{
		m_inTable = _Desc.m_inTable;
		m_outTable = _Desc.m_outTable;
		
		m_claimSfxId = _Desc.m_claimSfxId;
		m_startSfxId = _Desc.m_startSfxId;
		// The finished sound is replaced only by a non-null id, whereas the claim and start ids
		// are overwritten even with null, which leaves those sounds silent.
		if (_Desc.m_finishedSfxId != null)
		{
			m_finishedSfxId = _Desc.m_finishedSfxId;
		}

		// The base call comes last, after this class has set its tables and sound ids.
		base.FromDescription(_Desc);
	}

	//////////////////////////////////////////////////////////////////
	protected override void OnStarted()
	{
		base.OnStarted();

		// audio
		if (m_startSfxId != null)
			CAudioManager.Instance.Play(m_startSfxId);
	}
	
	//////////////////////////////////////////////////////////////////
	protected override void OnFinished()
	{
		base.OnFinished();
		
		// audio
		if (m_finishedSfxId != null)
		{
			CAudioManager.Instance.Play(m_finishedSfxId);
		}
	}

	//////////////////////////////////////////////////////////////////
	protected override void OnClaim()
	{
		// audio
		if (m_claimSfxId != null)
			CAudioManager.Instance.Play(m_claimSfxId);

		// effectively, spawn resources
		SpawnResources();
	}

	//////////////////////////////////////////////////////////////////
	public void AdjustByEfficiency(CResourceItemData _itemData)
	{
		// Example: with efficiency 1.5, an item of amount 10 is scaled by 1.5, while a COLLECTABLE
		// or XP item gets factor 1.0 and keeps 10.
		float fEfficiency = GetEffectiveEfficiency(_itemData.type, efficiency);
		_itemData.multiplyAmount(fEfficiency);
	}
	
	//////////////////////////////////////////////////////////////////
	public virtual float GetEffectiveEfficiency(CRTypes.EResourceType _type, float _baseEfficiency)
	{
		if (_type == CRTypes.EResourceType.COLLECTABLE) 
			return 1.0f;
		
		if (_type == CRTypes.EResourceType.XP) 
			return 1.0f;
		
		return _baseEfficiency;
	}

	//////////////////////////////////////////////////////////////////
	// generate items from outTable and add to player resources.
	private void SpawnResources()
	{
		// Without an output table, a claim grants nothing and raises no notifications.
		if (m_outTable == null) return;

		// prepare resource items here, because we need to know them before starting the claim icon animation.
		List<CResourceItemData> lstResourceItems = m_outTable.GenerateResourceItems();
		List<CResourceItemData> lstAdjustedResources = new List<CResourceItemData>();
		for (int i=0; i<lstResourceItems.Count; i++)
		{
			// Efficiency is applied to the result of Clone, not to the item GenerateResourceItems
			// returned.
			CResourceItemData item = lstResourceItems[i].Clone();
			AdjustByEfficiency(item);

			lstAdjustedResources.Add(item);
		}

		// The subclass hook and the spawn listeners see the adjusted list before anything is
		// granted.
		OnResourcesSpawned(lstAdjustedResources);

		// Notify any interested parties about new created items
		if (delegateResourcesSpawned != null && delegateResourcesSpawned.Valid)
		{
		 	delegateResourcesSpawned.Invoke(this, lstAdjustedResources);
		}


		// add resources to player/buildings
		// special case: COLLECTABLE type. this is added to the inventory rather than the normal player resources
		for (int i=0;i<lstAdjustedResources.Count;i++)
		{
			CResourceItemData item = lstAdjustedResources[i];
			// KPI
			CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_PRODUCTION, uid, Owner.EntityId);
			kpi.affectedProducer = typeId;

			// COLLECTABLE items go into the inventory, keyed by subResourceType; every other type
			// changes the player's resource amount.
			if (item.type == CRTypes.EResourceType.COLLECTABLE)
			{
				CInventoryManager.Instance.Inventory.AddItem(item.subResourceType, item.amount, kpi);
			}
			else
			{
				CPlayerManager.Instance.AdjustResourceAmount(item.type, item.amount, false, kpi);
			}

			// Claim symbol
			CClaimIcon2 icon = CGuiFactory.CreateClaimIcon(item);
			// The amount is already granted above; the icon appears at the owner's claim position
			// with auto-claim turned off.
			icon.DisableAutoClaim();

			Vector3 vecShowFrom = m_Owner.Visual.GetClaimPosition();
			CMainGUI.currentInstance.AddClaimIcon(icon, vecShowFrom);


			// Notify any interested party (e.g. CProductionManager) that something has been produced
			CProducedResource created = new CProducedResource(item, Owner);
			// Checked for each item, so listeners receive one CProducedResource per adjusted item.
			if (CDralaviaGenericDelegate<System.Action<CProducedResource>>.IsValid(CProductionManager.Instance.OnResourceProduced))
			{
		 		CProductionManager.Instance.OnResourceProduced.Invoke(created);
			}
		}
	}
	
	//////////////////////////////////////////////////////////////////
	protected virtual void OnResourcesSpawned(List<CResourceItemData> _resources) {}

	//////////////////////////////////////////////////////////////////
	public override CSerializedProducer Serialize()
	{
		CSerializedProducer data = base.Serialize();
		// Must stay paired with OnDeSerialize, which reads efficiency back from the same userdata1
		// slot.
		data.userdata1 = efficiency;
		return data;
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnDeSerialize(CSerializedProducer _serialData)
	{
		base.OnDeSerialize(_serialData);
		efficiency = _serialData.userdata1;
	}
	
	//////////////////////////////////////////////////////////////////
	public override string ToStringDetailed()
	{
		return base.ToStringDetailed() + " Eff: " + efficiency;
	}
}
