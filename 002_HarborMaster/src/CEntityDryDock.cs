using Dralavia.Xml;
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;

/** Generic class representing the dry dock. Adds ship building capabilities. */
public abstract class CEntityDryDock : CEntityDockableBuilding
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------

	public CEntityDryDock() {
		// Most dry docks accept any kind of ships, so set it here by default
		allowedShipTypeMask = CRTypes.EShipType.ALL;
	}

	protected override void OnInit() {
		base.OnInit();
	}
	
	public override bool IsCurrentlyClickable() {
		// A dock that is building a ship ignores clicks, whatever the base class would allow.
		if (IsProducingShip()) return false;
		return base.IsCurrentlyClickable();
	}
	
	/** Returns if this dock is currently busy building one or more ships. */
	public bool IsProducingShip() {
		CShipProducer shipProducer = GetProducer<CShipProducer>();
		if (shipProducer.IsRunning){
			return true;
		}
		return false;
	}

	public override void OnUpdate() {
		base.OnUpdate();
	}

	/** Start ship production and deduct cost. */
	public bool TryStartShipProduction(CEntityDescriptionShip _Desc) {
		// This should not happen, but let's put a safety-net here.
		if (!IsFree() || IsProducingShip()) {
			CLogicQueueManager.Instance.QueueLogic<CDialog>(new CRDialogIds("AllDryDocksBusy", 10000, 11001));
			return false;
		}

		CShipProducer produce = GetProducer<CShipProducer>();
		
		// Passing this dock lets the check take the dock into account; on failure nothing is
		// charged and the dialog explains why.
		CanConstructResultInfo canConstruct = _Desc.constructionDesc.CanConstruct(true, this);
		if (canConstruct.result != CanConstructResult.Success) {
			HarborMaster.Gui.CDialogHelper.ShowCannotConstructDialog(canConstruct);
			return false;
		}
		// Resources are consumed before the producer starts, so a started build is always paid
		// for.
		_Desc.constructionDesc.ConsumeResources(new HarborMaster.KPI.CResourceKPI(EKPIReason.REASON_SHIP_CONSTRUCTION,-1,_Desc.GetId()));
		// Only the ship id is stored; OnProducerClaimed looks the description up again by this id.
		produce.shipId = _Desc.m_Id;
		produce.Start(new SRTimeSpan(_Desc.constructionDesc.durationSeconds));
		return true;
	}
	
	//Create the ship entity once the producer has done his work
	internal override void OnProducerClaimed(CRProducerBase aProducer) {
		base.OnProducerClaimed(aProducer);
		// Other producer types pass through to the base handling only.
		CShipProducer producer = aProducer as CShipProducer;
		if(producer != null) {
			CEntityDescription descr = CEntityFactory.Instance.GetShipDescription(producer.shipId);
			CEntityShip e = CEntityFactory.Instance.CreateEntity(new CEntityDescriptionContainer(descr)) as CEntityShip;
			// The new ship starts linked to this dock before it is added to the entity manager and
			// announced.
			e.LinkToPier(uid);
			e.StartIdling();
			CEntityManager.Instance.AddEntity(e);
			CKPI kpi = new CEntityKPI(HarborMaster.KPI.EKPIType.SHIP_CONSTRUCTION_COMPLETED, e.uid, e.EntityId);
			CKPIManager.Instance.AddKPI(kpi);
			CEntityManager.Instance.NotifyShipCreated(e);
		}
	}
}
