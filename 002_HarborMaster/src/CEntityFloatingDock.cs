using Dralavia.Xml;
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

/** Generic class representing the floating dock. Adds ship repair capabilities. */
public abstract class CEntityFloatingDock : CEntityDockableBuilding
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------

	public CEntityFloatingDock() {
		// Most floating docks accept any kind of ships, so set it here by default
		allowedShipTypeMask = CRTypes.EShipType.ALL;
	}
	
	
	/** Try to start repair of given ship: deduct cost and set timer. */
	public bool TryStartRepair(CEntityShip _ship) {
		CResourceTable.CTableRow row;
		
		CEntityDescriptionShip descr = _ship.DescriptionContainer.ShipDescription;
		int i;

		// Create a resource table with the repair costs.
		CProducerDescription m_CProducerDesc = new CProducerDescription();
		// The stage efficiency scales both the cost factor and the repair time.
		float stageEfficiency = DescriptionContainer.StationaryDescription.GetStageEfficiency(CurrentStage);
		
		// We don't repair rubber ducks, so take this resource out of the description table.
		CResourceTable description = descr.constructionDesc.resourceCosts.FilteredByBlacklist(new CRTypes.EResourceType[]{CRTypes.EResourceType.RC});
		
		// The travel count reached when a ship needs repair, read from static data; zero makes the
		// share below infinite.
		int travelCountUntilNextRepair = CRStaticDataManager.Instance.GetInt("ShipTravelsUntilRepairRequired");
	
		// We want to determine repair costs based on how many times the ship went out on a trip since getting the last repair.
		float timesSinceLastRepairShare = ((float)_ship.numTravelsDone/(float)travelCountUntilNextRepair);
		
		for(i = 0; i < description.GetNumRows(); i++) {
			row = description.GetRow(i);
			float factor = ((int)row.type == (int)CRTypes.EResourceType.VC) ? descr.RepairVCFactor : descr.RepairFactor;
			// Clamped to 0..1, so a repair never costs more than building. Example: factor 0.4,
			// efficiency 1, share 0.5 give 0.2; 100 becomes 20.
			float finalCostFactor = Mathf.Clamp((factor) * stageEfficiency * timesSinceLastRepairShare,0,1);
			row.amount = Mathf.RoundToInt(row.amount * finalCostFactor);
			// Every remaining resource costs at least 1, even for a ship with no trips.
			if(row.amount < 1) {
				row.amount = 1;
			}
		}
		m_CProducerDesc.m_inTable = description;
		// Example: 120 seconds at efficiency 0.5 gives 60.
		m_CProducerDesc.m_Time = Mathf.RoundToInt((descr.constructionDesc.durationSeconds * stageEfficiency));

		// The producer belongs to the ship, not to the dock.
		CShipRepairer producer = _ship.GetProducer<CShipRepairer>();
		producer.efficiency = stageEfficiency;
		producer.FromDescription(m_CProducerDesc);

		// Whether any cost is deducted is decided by the producer's start.
		return producer.TryStartProduction();
	}
}
