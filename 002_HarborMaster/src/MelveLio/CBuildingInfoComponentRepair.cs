/*
 * Shows how far the current stage efficiency falls below 1, as a whole percent, in the description
 * and beside a time icon.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentRepair : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      CGuiResourceList ioGui = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
      CDralaviaDebug.Assert(ioGui != null);

      CEntityStageDescription stage = building.DescriptionContainer.StationaryDescription.GetStageDescription(building.CurrentStage);
      // Efficiency 0.8 gives 20 in both texts; 1.2 gives -20, which the description prints as 20
      // while the icon keeps -20.
      float stageDiffFactor = 1f - stage.efficiency;
      int diffPercentage = Mathf.RoundToInt(stageDiffFactor * 100f);

      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");
      tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30230, Mathf.Abs(diffPercentage));

      ioGui.AddResourceIcon(CRTypes.EResourceType.TIME, -1, CSingleton<CDralaviaLocaManager>.GetInstance().Get(30103, diffPercentage));
   }
}
}
