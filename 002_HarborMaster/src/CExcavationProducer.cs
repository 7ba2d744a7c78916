/*
 * When its result is claimed, it records a resource-harvested KPI for the owning entity and then
 * removes that entity from the entity manager.
 */
using HarborMaster.KPI;
using UnityEngine;
using HarborMaster;

internal class CExcavationProducer : CResourceProducer
{
    protected override void OnClaim()
    {
        base.OnClaim();
        CEntityKPI entityKPI = new CEntityKPI(EKPIType.RESOURCE_HARVESTED, this.Owner.uid, this.Owner.EntityId);
        CKPIManager.Instance.AddKPI(entityKPI);
        CEntityManager.Instance.RemoveEntity(this.m_Owner);
    }
}
