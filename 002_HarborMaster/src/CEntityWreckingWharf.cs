/*
 * A dock for every ship type that starts wrecking a ship by setting up the ship's own
 * CShipWrecker, with a duration scaled by this wharf's stage efficiency.
 */
using UnityEngine;
using HarborMaster;

public abstract class CEntityWreckingWharf : CEntityDockableBuilding
{
	public CEntityWreckingWharf ()
	{
		this.allowedShipTypeMask = CRTypes.EShipType.ALL;
	}

	public bool TryStartWrecking (CEntityShip _ship)
	{
		CEntityDescriptionShip descriptionShip = _ship.DescriptionContainer.ShipDescription;
		CProducerDescription cProducerDescription = new CProducerDescription ();
		float stageEfficiency = this.DescriptionContainer.StationaryDescription.GetStageEfficiency (this.CurrentStage);
		// Higher efficiency cuts the time to no less than half. Efficiency 2 gives factor 0.5, and
		// 0.8 gives 1.25, clamped to 1.
		float durationFactor = Mathf.Clamp (1f * (1f / stageEfficiency), 0.5f, 1f);
		cProducerDescription.m_Time = Mathf.RoundToInt (descriptionShip.constructionDesc.durationSeconds * durationFactor);
		CShipWrecker producer = _ship.GetProducer<CShipWrecker> ();
		// Neutral: CShipWrecker.OnClaim scales the payback by this wharf's efficiency itself.
		producer.efficiency = 1f;
		producer.FromDescription (cProducerDescription);
		bool result = producer.TryStartProduction ();
		return result;
	}
}
