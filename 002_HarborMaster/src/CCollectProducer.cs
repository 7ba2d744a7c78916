/*
 * Runs a producer that the player triggers by hand, paying energy for each collect. OnInit sets it
 * to start on its own, cost one energy, repeat rather than run once, and wait for a manual claim.
 * Pressing the "btnCollect" overhead button runs TryCollect, which deducts the energy and then
 * calls Claim. Efficiency comes from the owning building's current stage and is refreshed both on
 * start and on claim, so a building whose stage changed in between gets the new value.
 */
using HarborMaster;
using HarborMaster.KPI;
using HarborMaster.Gui;

public class CCollectProducer : CResourceProducer
{
	protected override void OnInit()
	{
		base.OnInit();

		m_startMode = EStartMode.AUTOSTART;
		energyCost = 1;
		m_bAutoClaim = false;
		m_bUseProgressBar = false;
		m_bOnce = false;
		
		SetClaimButton("collect","OverheadUI/OverheadButtonCollect");
		m_finishedSfxId = null;
	}

	protected override void PostInit()
	{
		// A producer restored in the claimed state is restarted so it keeps producing after
		// loading.
		if (state == EState.CLAIMED)
		{
			Restart();
		}
	}

	protected override void OnStarted()
	{
		// Description time is cast to int, so any fractional part is dropped.
		m_TimeSpan = new SRTimeSpan((int)Description.m_Time);

		// Set before base.OnStarted so anything the base reads from efficiency already reflects
		// the current stage.
		SetEfficiencyByOwnerStage();

		base.OnStarted();
	}

	protected void SetEfficiencyByOwnerStage()
	{
		// Owners that are not stationary buildings keep whatever efficiency was set before.
		if (Owner is CEntityStationary)
		{
			CEntityStationary stationary = (CEntityStationary)Owner;
			CEntityDescriptionStationary stationarydesc = Owner.DescriptionContainer.StationaryDescription;
			efficiency = stationarydesc.GetStageEfficiency(stationary.CurrentStage);
		}
	}

	public override void OnEntityOverheadButtonPressed(string _buttonId)
	{
		base.OnEntityOverheadButtonPressed(_buttonId);

		// Any other button id gets only the base handling.
		if (_buttonId == "btnCollect")
		{
			TryCollect();
		}
	}

	public bool TryCollect()
	{
		// check the resource cost
		if (energyCost > 0)
		{
			// With energyCost 1 and 0 energy, the dialog is shown, false is returned, and nothing
			// is deducted or claimed.
			if (CPlayerManager.Instance.Energy < energyCost)
			{
				CDialogHelper.ShowCannotConstructDialog(new CanConstructResultInfo(CanConstructResult.NotEnoughEnergy));
				return false;
			}

			CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, -energyCost, true, new CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_PRODUCTION, uid, this.Owner.EntityId));
		}

		Claim();
		return true;
	}

	protected override void OnClaim()
	{
		// Recompute efficiency because owner's level may have changed since initialization (i.e. reverted stationary)
		SetEfficiencyByOwnerStage();

		base.OnClaim();
	}

	// overwritten
	public override float GetEffectiveEfficiency(CRTypes.EResourceType _type, float _baseEfficiency)
	{
		// For collectables the result is always 1.0, whatever base efficiency is passed in.
		if (_type == CRTypes.EResourceType.COLLECTABLE)  // collectables are all mono-type, no need for efficiency splitting
			return 1.0f;

		return _baseEfficiency;
	}
}
