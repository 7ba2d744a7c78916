/*
 * Shows the ship info menu for either a live ship or only a ship description, both taken from the
 * params handed in before start. OnStart locks entity input, looks up the child components by
 * element name and initializes only those that suit the ship's situation. It then shrinks the
 * background and shifts the components up to fit what was left out. OnEnd releases the input lock
 * again, and both close buttons as well as CloseSelf remove this logic from the logic manager.
 */
using UnityEngine;
using MelveLio;
using HarborMaster.Gui;
using HarborMaster;

public class CShipInfoMenu : CGuiLogicBase
{
	/// <summary>
	/// since the ship can be null, and ship can also changed by the menu while the ship is in the process of loading, the general logic selfcontained the description local object
	/// </summary>
	CShipInfoComponentGeneral gb;
	CShipInfoComponentUpgrade upgradeComponent;
	CShipInfoComponentState stateComponent;
	CShipInfoComponentActions actionComponent;
	CShipInfoMenuParams param;
	/// <summary>
	/// Set to the actions component when it is shown; ResizeIfPossible uses whether this is null to
	/// pick the shrink amount and moves it along with the other elements.
	/// </summary>
	CBaseShipInfoComponent activeBiggestComponent;//used for dynamic resizing
	CBaseShipInfoComponent activeSmallestComponent;

	public CShipInfoMenu()
	{
		Scene = "ShipInfoMenu";
		IsPopup = false;
	}

	/// <summary>
	/// Null when the params were built from a description only, so every use in OnStart checks it
	/// first.
	/// </summary>
	public CEntityShip ship { get { return param.ship; } }
	public CEntityDescriptionShip desc { get { return param.desc; } }

	//########################################################################################################
	//### Logic ##############################################################################################
	//########################################################################################################

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams(_Params);
		// The cast gives null for any other params type, which the assert in OnStart reports.
		param = _Params as CShipInfoMenuParams;
	}

	public override void OnStart ()
	{
		PopUp("ShipInfo_BG");

		base.OnStart();

		CDralaviaDebug.Assert(param != null);

		// Paired with the UnlockInput call in OnEnd, so input stays locked for as long as the menu
		// is open.
		CEntityManager.Instance.LockInput();

		gb = FindElement("GeneralRoot") as CShipInfoComponentGeneral;
		CDralaviaDebug.Assert(gb != null, "CShipInfoComponentGeneral is missing on GeneralRoot");

		stateComponent = FindElement("StateRoot") as CShipInfoComponentState;
		CDralaviaDebug.Assert(stateComponent != null, "CShipInfoComponentState is missing on StateRoot");

		actionComponent = FindElement("ActionsRoot") as CShipInfoComponentActions;
		CDralaviaDebug.Assert(actionComponent != null, "CShipInfoComponentActions is missing on ActionsRoot");

		upgradeComponent = FindElement("UpgradeRoot") as CShipInfoComponentUpgrade;
		CDralaviaDebug.Assert(upgradeComponent != null, "CShipInfoComponentUpgrade is missing on UpgradeRoot");

		gb.Init(this);

		// For a description-only menu only the general component is initialized.
		if (ship != null)
		{
			// Ships at a foreign harbor get no actions; the state part is also skipped for quest
			// ships.
			if(!ship.isResidingOnForeignHarbor)
			{
				actionComponent.Init(this);
				activeBiggestComponent = actionComponent;
			}

			if(!ship.IsQuestShip() && ship.isResidingOnForeignHarbor == false)
				stateComponent.Init(this);
		}

		ResizeIfPossible();
	}

	/// <summary>
	/// With activeSmallestComponent null, shrink is 115 when no actions are shown and 82 when they
	/// are. Sizes drop by twice the shrink and positions by the shrink once, e.g. 82 gives a
	/// background 164 units shorter and elements 82 units lower.
	/// </summary>
	private void ResizeIfPossible()
	{
		float shrink = 0;
		if(activeSmallestComponent == null)
		{
			if(activeBiggestComponent == null)
			{
				shrink = 115;
			}
			else
			{
				shrink = 82;
			}
		}

		if(shrink > 0)
		{
			CGuiImageSliced bg = FindElement("ShipInfo_BG") as CGuiImageSliced;
			bg.ScaleToSize(new Vector2(bg.Size.x, bg.Size.y-shrink*2));

			CGuiImageSliced cBg = FindElement("ContentBg") as CGuiImageSliced;
			cBg.ScaleToSize(new Vector2(cBg.Size.x, cBg.Size.y-shrink*2));

			CGuiElement closeBtn = FindElement("BtnCloseBg");
			closeBtn.transform.localPosition = new Vector3(closeBtn.transform.localPosition.x, closeBtn.transform.localPosition.y-shrink, closeBtn.transform.localPosition.z);

			CGuiElement safeKlick = FindElement("SafeKlicks");
			safeKlick.Size = new Vector2(safeKlick.Size.x, safeKlick.Size.y-shrink*2);

			if(activeBiggestComponent != null)
			{
				activeBiggestComponent.transform.localPosition = new Vector3(activeBiggestComponent.transform.localPosition.x, activeBiggestComponent.transform.localPosition.y-shrink, activeBiggestComponent.transform.localPosition.z);
			}

			gb.transform.localPosition = new Vector3(gb.transform.localPosition.x, gb.transform.localPosition.y-shrink, gb.transform.localPosition.z);
			stateComponent.transform.localPosition = new Vector3(stateComponent.transform.localPosition.x, stateComponent.transform.localPosition.y-shrink, stateComponent.transform.localPosition.z);
		}


	}

	public override void OnEnd ()
	{
		base.OnEnd();

		// Guarded because the entity manager instance may already be gone when the menu ends.
		if(CEntityManager.Instance != null)
			CEntityManager.Instance.UnlockInput();
	}

	public override void OnUpdate ()
	{
		base.OnUpdate();
	}

	//########################################################################################################
	//### Input Events #######################################################################################
	//########################################################################################################

	public override void OnGuiButtonReleased ( CGuiButton _Button, string _EventIdentifier )
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		switch (_EventIdentifier)
		{
			// Both the exit button and the background close button close the menu in the same way.
			case "BtnExit":
			case "BtnBGClose":
				CLogicManager.Instance.RemoveLogic(this);
				break;
		}
	}

	public void CloseSelf()
	{
		CLogicManager.Instance.RemoveLogic(this);
	}
}
