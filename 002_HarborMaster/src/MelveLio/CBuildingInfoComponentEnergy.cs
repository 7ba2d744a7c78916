/*
 * Fills the info panel of a building whose harbor values carry a maximum energy and an industry
 * factor. It reads both values from the description, scales them by the building's effective
 * efficiency when a building exists, and writes them into the icon and description texts along
 * with the energy icon sprite. Without harbor values it only logs an error.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
/// <summary>
/// This component represents the power plant
/// </summary>
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentEnergy : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");
      CGuiTextBox tbIcon = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Icon");
      CDralaviaDebug.Assert(tbIcon != null);

      CHarborValuesDescription desc = this.desc.GetHarborValuesDescription();
      if (desc != null)
      {
         CHarborValueData maxEnergy = desc.GetHarborValueData(CRTypes.EHarborValue.MAXENERGY);
         CHarborValueData industryFactor = desc.GetHarborValueData(CRTypes.EHarborValue.INDUSTRYFACTOR);

         if (building != null)
         {
            int stage = building.CurrentStage;
            float stageFactor = this.desc.GetStageDescription(stage).efficiency;
            // Scaling happens only for a placed building; with no building the panel shows the
            // description's base values.
            maxEnergy.amount *= building.GetEffectiveEfficiency(CRTypes.EHarborValue.MAXENERGY, stageFactor);
            industryFactor.amount *= building.GetEffectiveEfficiency(CRTypes.EHarborValue.INDUSTRYFACTOR, stageFactor);
         }
         // Set Texts
         int amount = maxEnergy.AmountAsInt();
         // The percent value is cast to int, so a fractional percent is truncated, e.g. 12.7
         // becomes 12.
         int effectiveness = (int)industryFactor.AmountAsPercent();

         tbIcon.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30100, amount);
         tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30250, amount, effectiveness);
         CGuiImage iconImage = CUnityUtils.FindScript<CGuiImage>(gameObject, "IconImage");
         CUnityUtils.ChangeSpriteSameCollection(iconImage.Sprite, "icon_ENERGY");
      }
      else
      {
         CDralaviaDebug.LogError("HarborValuesDescription missing for: " + CSingleton<CDralaviaLocaManager>.GetInstance().Get(this.desc.m_LocaId));
      }
   }
}
}
