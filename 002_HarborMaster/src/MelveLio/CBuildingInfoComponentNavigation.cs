/*
 * Fills the panel for a building whose harbor values carry a ship speed factor. Both shown numbers
 * are harbor values scaled by the efficiency of the current stage, or of stage 1 when no building
 * exists, and turned into whole percents. Missing harbor values only log an error.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
/// <summary>
/// This component represents the main buoy
/// </summary>
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentNavigation : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");

      CGuiTextBox tbIcon = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Icon");
      CDralaviaDebug.Assert(tbIcon != null);

      CHarborValuesDescription desc = this.desc.GetHarborValuesDescription();
      if (desc != null)
      {
         int stage = (building == null) ? 1 : building.CurrentStage;
         
         float stageEffeciency = this.desc.GetStageDescription(stage).efficiency;

         // Display Shipspeed
         float shipSpeedValue = 0.0f;
         desc.GetHarborValue(CRTypes.EHarborValue.SHIPSPEEDFACTOR, ref shipSpeedValue);
         // A factor of 0.1 at stage efficiency 1.5 gives round(15.0) = 15.
         int shipSpeed = Mathf.RoundToInt(shipSpeedValue * stageEffeciency * 100f);
         tbIcon.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30102, shipSpeed);

         float tourFactorValue = 0f;
         desc.GetHarborValue(CRTypes.EHarborValue.INDUSTRYFACTOR, ref tourFactorValue);
         // The second number comes from the INDUSTRYFACTOR value and is scaled the same way; both
         // numbers go into the description text.
         int tourFactor = Mathf.RoundToInt(100.0f * stageEffeciency * tourFactorValue);
         tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30270, shipSpeed, tourFactor);
      }
      else
      {
         CDralaviaDebug.LogError("HarborValuesDescription missing for: " + CSingleton<CDralaviaLocaManager>.GetInstance().Get(this.desc.m_LocaId));
      }
   }
}
}
