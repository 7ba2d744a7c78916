/*
 * Fills the harbor master panel with player-wide figures from the player manager. It shows stock
 * against limit for coal, ore, oil and wood, each with a fill bar, then the tourist, industry and
 * ship speed factors and the maximum energy, each next to its cap. The caps come from harbor value
 * data looked up by the player's current level. Each figure follows the same steps: find the text
 * box by name, assert it exists, then format the value.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
// info component for harbor master
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentHarborMaster : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      InitResourceText(CRTypes.EResourceType.COAL);
      InitResourceText(CRTypes.EResourceType.ORE);
      InitResourceText(CRTypes.EResourceType.OIL);
      InitResourceText(CRTypes.EResourceType.WOOD);

      // One caps description, chosen by player level, feeds every max readout below.
      CHarborValuesDescription desc = CRStaticDataManager.Instance.GetHarborValuesCaps(
         CPlayerManager.Instance.Level);

      // Tourist conversion rate
      CGuiTextBox tbTourist = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_TOURIST");
      CDralaviaDebug.Assert(tbTourist != null, "TB_TOURIST is missing");
      {
         // Factors are stored as fractions and shown as a percent with at most one decimal, e.g.
         // 1.25 gives "125" and 0.1234 gives "12.3".
         float touristFactor = CPlayerManager.Instance.TouristFactor * 100f;
         string touristFactorString = touristFactor.ToString("0.#");

         tbTourist.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30102, touristFactorString);
      }

      // Max Touristfactor
      CGuiTextBox tbTouristMax = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_TOURIST_max");
      CDralaviaDebug.Assert(tbTouristMax != null, "TB_TOURIST_max is missing");
      {
         // If GetHarborValue leaves this value unchanged, the readout shows -100; a cap of 0.5
         // shows as 50.
         float maxTouristsFactor = -1f;
         desc.GetHarborValue(CRTypes.EHarborValue.TOURISTSFACTOR, ref maxTouristsFactor);
         int maxFactor = Mathf.RoundToInt(maxTouristsFactor * 100f);
         tbTouristMax.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30105, maxFactor);
      }

      // Industry conversion rate
      CGuiTextBox tbIndustry = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_INDUSTRY");
      CDralaviaDebug.Assert(tbIndustry != null, "TB_INDUSTRY is missing");
      {
         string industryFactor = (CPlayerManager.Instance.IndustryFactor * 100f).ToString("0.#");
         tbIndustry.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30102, industryFactor);
      }

      // Max Industryfactor
      CGuiTextBox tbIndustryMax = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_INDUSTRY_max");
      CDralaviaDebug.Assert(tbIndustryMax != null, "TB_INDUSTRY_max is missing");
      {
         float maxIndustryFactor = -1f;
         desc.GetHarborValue(CRTypes.EHarborValue.INDUSTRYFACTOR, ref maxIndustryFactor);
         int maxFactor = Mathf.RoundToInt(maxIndustryFactor * 100f);
         tbIndustryMax.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30105, maxFactor);
      }

      // Max Energy
      CGuiTextBox tbMaxEnergy = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_MaxEnergy");
      CDralaviaDebug.Assert(tbMaxEnergy != null, "TB_MaxEnergy is missing");
      {
         int maxEnergy = CPlayerManager.Instance.EnergyMax;
         tbMaxEnergy.Text = maxEnergy.ToString();
      }

      // Max Energy - limit defined by player level
      CGuiTextBox tbMaxEnergyMax = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_MaxEnergy_max");
      CDralaviaDebug.Assert(tbMaxEnergyMax != null, "TB_MaxEnergy_max is missing");
      {
         float maxMaxEnergy = -1f;
         desc.GetHarborValue(CRTypes.EHarborValue.MAXENERGY, ref maxMaxEnergy);
         // The energy cap is truncated, not rounded, so 150.9 shows as /150.
         int maxFactor = (int)maxMaxEnergy;
         tbMaxEnergyMax.Text = "/" + maxFactor.ToString();
      }

      // Shipspeed
      CGuiTextBox tbShipSpeed = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_SHIPSPEED");
      CDralaviaDebug.Assert(tbShipSpeed != null, "TB_SHIPSPEED is missing");
      {
         // Ship speed is rounded to a whole percent rather than formatted with a decimal like the
         // tourist and industry rates, e.g. 1.234 shows 123.
         int shipSpeedFactor = Mathf.RoundToInt(
            CPlayerManager.Instance.ShipSpeedFactor * 100f);
         tbShipSpeed.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30102, shipSpeedFactor);
      }

      CGuiTextBox tbShipSpeedMax = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_SHIPSPEED_max");
      CDralaviaDebug.Assert(tbShipSpeedMax != null, "TB_SHIPSPEEDY_max is missing");
      {
         float maxShipSpeed = -1f;
         desc.GetHarborValue(CRTypes.EHarborValue.SHIPSPEEDFACTOR, ref maxShipSpeed);
         int maxFactor = Mathf.RoundToInt(maxShipSpeed * 100f);
         tbShipSpeedMax.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30105, maxFactor);
      }
   }

   // sets UI for a given resource to visualize max amount of resource that can be stored
   private void InitResourceText(CRTypes.EResourceType type)
   {
      CPlayerManager plrMan = CPlayerManager.Instance;

      int current = plrMan.GetResourceAmount(type);
      int max = plrMan.GetResourceLimit(type);

      // Text box and bar names are built from the enum name, so COAL looks up TB_COAL and
      // Fillbar_COAL.
      CGuiTextBox tbGuiResource = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_" + type.ToString());
      tbGuiResource.Text = current.ToString() + "/" + max.ToString();

      CGuiImage barImageBg = CUnityUtils.FindScript<CGuiImage>(gameObject, "Fillbar_" + type.ToString());
      CDralaviaDebug.Assert(barImageBg != null);

      CProgressBar progressBar = new CProgressBar();
      // A new progress bar is wrapped around the sprite of the fill bar image each time the panel
      // is set up.
      progressBar.Init(barImageBg.GetComponent<tk2dSprite>(), false, 
                       EUVMode.EXTEND, EVertMode.CENTERED);

      // The ratio of stock to limit is clamped so that an overfull store shows a full bar, e.g.
      // 120/100 gives 1 and 30/100 gives 0.3.
      float amountRel = (float)current / max;
      amountRel = Mathf.Clamp(amountRel, 0f, 1f);
      progressBar.SetValueNormalized(amountRel);
   }
}
}
