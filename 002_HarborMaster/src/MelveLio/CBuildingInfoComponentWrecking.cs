/*
 * Shows how far the current stage efficiency lies from 1, as a whole percent, beside a time icon
 * and a resources icon, and in the description.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentWrecking : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      CGuiResourceList ioGui = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
      CDralaviaDebug.Assert(ioGui != null);

      CEntityStageDescription stage = building.DescriptionContainer.StationaryDescription.GetStageDescription(building.CurrentStage);
      float stageDiffFactor = stage.efficiency - 1f;
      int diffPercentage = Mathf.RoundToInt(stageDiffFactor * 100f);
      
      ioGui.AddResourceIcon(CRTypes.EResourceType.TIME, -1, CSingleton<CDralaviaLocaManager>.GetInstance().Get(30103, diffPercentage));
      ioGui.AddResourceIcon("icon_RESOURCES", CSingleton<CDralaviaLocaManager>.GetInstance().Get(30102, diffPercentage));

      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");
      tbDescription.LocaId = 30220;
      // Efficiency 1.25 gives 25 everywhere; 0.8 gives -20 on both icons, while the description
      // fills both of its slots with 20.
      tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30220, Mathf.Abs(diffPercentage), Mathf.Abs(diffPercentage));
   }
}
}
