using Dralavia.Xml;
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;

/** class for the HarborMaster building. */
public class CEntityHarborMaster : CEntityBuilding
{
	// --- PROTECTED INTERFACE ---------------------------------

	protected override void HandleBuildingClicked() {
		//Show the building menu that gives the player access to functions of the harbor master
		ShowBuildingInfoMenu();
	}

	/** Called when a new construct stage is reached. */
	protected override void OnNewStage(int _CurrentStage) {
		// Base stage handling runs before the grid level changes.
		base.OnNewStage(_CurrentStage);

		/*
		 * Advance the grid to the next level.
		 * The "CurrentStage" counter starts at 1, and we need to set it
		 * to zero to get the correct grid level. So, decrement it first.
		 */
		int newGridLevel = _CurrentStage - 1;
		
		// New harbor pier locations being revealed.
		CHarborManager.Instance.GridLevel = newGridLevel;
		
		// KPI handling
		CKPI kpi = new CHarborLevelupKPI(newGridLevel);
		// The KPI holds the zero-based grid level. Example: stage 3 logs level 2.
		CKPIManager.Instance.AddKPI(kpi);
		
		// Show a dialog to congratulate the player.
		CRDialogIds dialogResId = new CRDialogIds("GridLevelChanged", 49, 10120);
		// The dialog shows the stage number, one higher than the grid level.
		dialogResId.DescriptionLocaParams = new object[]{_CurrentStage}; // The current stage as a loca param.
		CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogResId);
	}
}
