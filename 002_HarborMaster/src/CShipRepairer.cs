/*
 * Repairs its owning ship as a resource producer that starts inactive. A repair particle shows
 * while it runs, and claiming it pays the ship's build or repair reward and resets the ship's
 * travel count.
 */
using HarborMaster;

public class CShipRepairer : CResourceProducer
{
	public CEntityShip ship
	{
		get
		{
			return this.m_Owner as CEntityShip;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		// Assigned after base.OnInit, so it overrides any start mode the base chose.
		this.m_startMode = CRProducerBase.EStartMode.INACTIVE;
	}

	protected override void OnStarted()
	{
		base.OnStarted();
		CAudioManager.Instance.Play("sfx_ing_ship_wrecking_start");
	}

	/// <summary>
	/// The particle is removed when the producer leaves RUNNING and added when it enters RUNNING,
	/// so it exists only while the producer runs.
	/// </summary>
	protected override void OnStateChanged(CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
	{
		base.OnStateChanged(_stateLeft, _stateEntered);
		CRProducerBase.EState arg_32_0 = _stateLeft;
		if (arg_32_0 == CRProducerBase.EState.RUNNING)
		{
			this.ship.Visual.RemoveParticle("repair");
		}
		arg_32_0 = _stateEntered;
		if (arg_32_0 == CRProducerBase.EState.RUNNING)
		{
			this.ship.Visual.AddParticle("repair", "Effects/Reparatur", CVisual.EAttachPosition.PARTICLE_POSITION);
		}
	}

	protected override void OnClaim()
	{
		CEntityDescriptionShip shipDescription = this.ship.DescriptionContainer.ShipDescription;
		// m_outTable is set before base.OnClaim pays it out. If no reward is defined, an error is
		// logged and m_outTable keeps its previous contents.
		CResourceTable cResourceTable = (shipDescription.constructionDesc.resourceReward != null) ? shipDescription.constructionDesc.resourceReward.Clone() : null;
		if (cResourceTable != null)
		{
			this.m_outTable = cResourceTable;
		}
		else
		{
			CDralaviaDebug.LogError("Ship " + shipDescription.m_Id + " has no build/repair reward defined.");
		}
		base.OnClaim();
		CAudioManager.Instance.Play("sfx_ing_ship_repair_finish");
		// A finished repair resets the ship's travel counter to zero.
		this.ship.numTravelsDone = 0;
	}
}
