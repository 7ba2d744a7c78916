/*
 * Fills the decoration panel with the building's harbor value as a percentage, the player's
 * overall tourist factor, and a tourist or industry icon. A description without harbor values only
 * logs an error and leaves the texts as they were.
 */
using HarborMaster.Gui;

namespace MelveLio
{
[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentDecoration : CBaseBuildingInfoComponent
{
    protected override void OnInit()
    {
        CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");

        CGuiTextBox textBox2 = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TouristsText");
        CDralaviaDebug.Assert(textBox2 != null);

        CGuiTextBox textBox3 = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Icon");
        CDralaviaDebug.Assert(textBox3 != null);

        CHarborValuesDescription harborValue = desc.GetHarborValuesDescription();
        if (null != harborValue)
        {
            // Without a placed building, the stage-1 figures are shown.
            int stage = building == null ? 1 : building.CurrentStage;
            float eff = desc.GetStageDescription(stage).efficiency;
            float value = 0f;
            // The tourist factor takes precedence; the industry factor is read only when
            // GetHarborValue reports no tourist factor.
            bool isTourism = harborValue.GetHarborValue(CRTypes.EHarborValue.TOURISTSFACTOR, ref value);
            if (false == isTourism)
                harborValue.GetHarborValue(CRTypes.EHarborValue.INDUSTRYFACTOR, ref value);

            // Example: a factor of 0.05 at stage efficiency 1.5 gives 0.075, which the "0.#"
            // format shows as 7.5.
            value *= eff;
            float percent = value * 100f;
            string percentVal = percent.ToString("0.#");

            // Zero counts as non-negative and uses the first text.
            if (percent >= 0f)
                textBox3.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30102, percentVal);
            else
                textBox3.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30103, percentVal);

            textBox.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(isTourism == true ? 30200 : 30201, //append "for Tourists" or "for Industries"
                        percentVal);

            // This is the player's global tourist factor, not this building's.
            float tourists = CPlayerManager.Instance.TouristFactor;
            string sTourists = (tourists * 100f).ToString("0.#");
            textBox2.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30104, sTourists);

            CGuiImage sprite = CUnityUtils.FindScript<CGuiImage>(gameObject, "IconImage");
            if (isTourism)
                CUnityUtils.ChangeSpriteSameCollection(sprite.Sprite, "icon_TOURIST");
            else
                CUnityUtils.ChangeSpriteSameCollection(sprite.Sprite, "icon_INDUSTRY");
        }
        else { CDralaviaDebug.LogError("HarborValuesDescription missing for: " + CSingleton<CDralaviaLocaManager>.GetInstance().Get(desc.m_LocaId)); }
    }
}
}
