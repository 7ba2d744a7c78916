/*
 * Removes a temporary visiting ship when its producer is claimed. The producer claims itself
 * automatically, has no progress bar and starts inactive. On claim, it reports the time-out, logs
 * a removal KPI with the ship's quest and removes the owning entity.
 */
using UnityEngine;
using HarborMaster;

public class CTimeLimitedVisitProducer : CRProducerBase {
	public CTimeLimitedVisitProducer()
	{
	}
	public CEntityShip ship
	{
		get { return m_Owner as CEntityShip; }
	}
	private float m_framesUntilRemove = -1;
	
	protected override void OnInit()
	{
		m_bAutoClaim = true;
		m_bUseProgressBar = false;
		m_startMode = CRProducerBase.EStartMode.INACTIVE;
		
		base.OnInit();
	}
	
	protected override void OnClaim()
	{
		base.OnClaim();	
		CEntityManager.Instance.NotifyShipTimedOut(ship);
		
		var kpi = new HarborMaster.KPI.CEntityKPI(HarborMaster.KPI.EKPIType.TEMPORARY_SHIP_REMOVED, ship.uid, ship.EntityId);
		kpi.quest = ship.questId;
		CKPIManager.Instance.AddKPI(kpi);
		CEntityManager.Instance.RemoveEntity(m_Owner);
		
		
	}
}
