/*
 * Shows how far the pier's current stage efficiency lies from 1, as a whole percent, in the
 * description and beside a time icon.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentPier : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      CGuiResourceList ioGui = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
      CDralaviaDebug.Assert(ioGui != null);

      CEntityStageDescription stage = building.DescriptionContainer.StationaryDescription.GetStageDescription(building.CurrentStage);
      // Efficiency 1.2 gives 0.2 and then 20; efficiency 0.8 gives -20, and both texts print the
      // absolute value, 20.
      float stageDiffFactor = stage.efficiency - 1f;
      int diffPercentage = Mathf.RoundToInt(stageDiffFactor * 100f);

      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");
      tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30240, Mathf.Abs(diffPercentage));
      ioGui.AddResourceIcon(CRTypes.EResourceType.TIME, -1, CSingleton<CDralaviaLocaManager>.GetInstance().Get(30103, Mathf.Abs(diffPercentage)));
   }
}
}
