/*
 * Fills the ship condition panel. It hides the level icon and shows how many travels remain before
 * repair as a progress bar and as text. The remaining count is the static limit minus the ship's
 * travels done. The bar turns red at 2 or fewer and is blue otherwise, and the fill is the
 * remaining count divided by the limit.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
	[dralaviaCreateWrapper]
	public class CShipInfoComponentState : CBaseShipInfoComponent
	{
		protected override void OnInit()
		{
			#region RemoveLevelSymbol
			// delete 'Lvl' symbol
			CGuiElement icon = CUnityUtils.FindScript<CGuiElement>(this.gameObject, "IconLvl");
			CDralaviaDebug.Assert(icon != null, "IconLvl missing");
			icon.Enabled = false;
			icon.RenderActive = false;
			#endregion

			#region ProgressBar
			// perform ProgressBar for repair
			int maxTravelsBeforeRepair = CRStaticDataManager.Instance.GetInt("ShipTravelsUntilRepairRequired");
			// With a limit of 10 and 8 travels done, this is 2, which gives a red bar, fill 0.2
			// and the text "2/10".
			int currentBeat = maxTravelsBeforeRepair - ship.numTravelsDone;


			tk2dBaseSprite progBarSprite = CUnityUtils.FindScript<tk2dBaseSprite>(this.gameObject, "ProgressBarBG");
			CDralaviaDebug.Assert(progBarSprite != null);

			// choose correspondig bar-fill color
			CGuiElement progBarBlue = CUnityUtils.FindScript<CGuiElement>(progBarSprite.gameObject, "ProgressBarBlue");
			// Both fill colours are hidden first so only the chosen one ends up visible.
			progBarBlue.RenderActive = false;
			progBarBlue.Enabled = false;

			CGuiElement progBarRed = CUnityUtils.FindScript<CGuiElement>(progBarSprite.gameObject, "ProgressBarRed");
			progBarRed.RenderActive = false;
			progBarRed.Enabled = false;

			CGuiElement currProgBarElem = (currentBeat <= 2) ? progBarRed : progBarBlue;
			currProgBarElem.RenderActive = true;
			currProgBarElem.Enabled = true;


			// init progressbar
			CProgressBarWithBG progBar = new CProgressBarWithBG();
			progBar.Init(progBarSprite, currProgBarElem.GetComponent<tk2dSprite>(), false, EUVMode.EXTEND, EVertMode.CENTERED);
			progBar.SetValueNormalized((float)currentBeat / (float)maxTravelsBeforeRepair);


			// display condition in text format
			CGuiTextBox progBarTxt = CUnityUtils.FindScript<CGuiTextBox>(progBarSprite.gameObject, "BarTxt");
			CDralaviaDebug.Assert(progBarTxt != null);
			progBarTxt.Text = currentBeat + "/" + maxTravelsBeforeRepair;
			#endregion
		}
	}
}
