/*
 * Scraps its owning ship as a resource producer that starts inactive. It shows a particle effect
 * while running. On claim, it pays back part of the ship's construction costs, records a
 * SHIP_DESTROYED KPI and removes the ship entity.
 */
using HarborMaster;
using HarborMaster.KPI;
using UnityEngine;

public class CShipWrecker : CResourceProducer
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
		this.m_startMode = CRProducerBase.EStartMode.INACTIVE;
	}

	protected override void OnStarted()
	{
		base.OnStarted();
		CAudioManager.Instance.Play("sfx_ing_ship_wrecking_start");
	}

	/// <summary>
	/// The "steinabbau" particle exists only while the producer is RUNNING.
	/// </summary>
	protected override void OnStateChanged(CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
	{
		base.OnStateChanged(_stateLeft, _stateEntered);
		CRProducerBase.EState arg_32_0 = _stateLeft;
		if (arg_32_0 == CRProducerBase.EState.RUNNING)
		{
			this.ship.Visual.RemoveParticle("steinabbau");
		}
		arg_32_0 = _stateEntered;
		if (arg_32_0 == CRProducerBase.EState.RUNNING)
		{
			this.ship.Visual.AddParticle("steinabbau", "Effects/Steinabbau", CVisual.EAttachPosition.PARTICLE_POSITION);
		}
	}

	/// <summary>
	/// Payout starts from the ship's construction costs, with any RC row converted to VC at the RC
	/// exchange rate. Every row is then scaled by clamp(0.5 × stage efficiency, 0.05, 1), rounded,
	/// with a minimum of 1. At stage efficiency 1.2 the factor is 0.6, so 250 VC returns 150. 10 RC
	/// at rate 100 becomes 1000 VC, then 600.
	/// </summary>
	protected override void OnClaim()
	{
		if (this.ship.pier != null)
		{
			CEntityDescriptionShip shipDescription = this.ship.DescriptionContainer.ShipDescription;
			CEntityDescriptionStationary stationaryDescription = this.ship.pier.DescriptionContainer.StationaryDescription;
			float stageEfficiency = stationaryDescription.GetStageEfficiency(this.ship.pier.CurrentStage);
			float factor = Mathf.Clamp(0.5f * stageEfficiency, 0.05f, 1f);
			CResourceTable cResourceTable = shipDescription.constructionDesc.resourceCosts.Clone();
			CResourceTable.CTableRow rcRow = cResourceTable.GetRowByType(CRTypes.EResourceType.RC);
			if (rcRow != null)
			{
				float exchangeRate = 0f;
				CRStaticDataManager.Instance.GetRCExchangeRate(CRTypes.EResourceType.VC, out exchangeRate);
				int amount = Mathf.RoundToInt((float)rcRow.amount * exchangeRate);
				cResourceTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, amount));
				cResourceTable.RemoveRow(rcRow);
			}
			for (int i = 0; i < cResourceTable.GetNumRows(); i++)
			{
				CResourceTable.CTableRow cTableRow = cResourceTable.GetRow(i);
				cTableRow.amount = Mathf.RoundToInt((float)cTableRow.amount * factor);
				if (cTableRow.amount < 1)
				{
					cTableRow.amount = 1;
				}
			}
			this.m_outTable = cResourceTable;
		}
		else
		{
			// Without a pier no payout table is built: m_outTable keeps what it held, and the ship
			// is still removed.
			CDralaviaDebug.LogError(string.Concat(new object[]
			{
				"ShipWrecker ",
				this.uid,
				" finished but ship ",
				this.ship.uid,
				" not linked to a wrecking wharf."
			}));
		}
		base.OnClaim();
		CAudioManager.Instance.Play("sfx_ing_ship_wrecking_finish");
		CKPI kPI = new CEntityKPI(EKPIType.SHIP_DESTROYED, this.m_Owner.uid, this.m_Owner.EntityId);
		CKPIManager.Instance.AddKPI(kPI);
		// Removal comes last, after base.OnClaim has paid out and the KPI has read the owner's uid
		// and EntityId.
		CEntityManager.Instance.RemoveEntity(this.m_Owner);
	}
}
