/*
 * Drives the upgrade part of a built building's panel for the stage just above the current one. It
 * lists the energy, time and resource costs of that stage, shows the purpose icon and the
 * efficiency of the new stage as a signed percent, and locks the upgrade when the player's level
 * is below the stage's required level. Pressing the upgrade button asks the building to begin the
 * upgrade.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
/// <summary>
/// This component is displayed with harbor buildings that are built.
/// It offers the GUI to upgrade the building, also showing the resource cost of doing so
/// </summary>
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentUpgrade : CBaseBuildingInfoComponent
{
   CGuiResourceList m_ResList;
   /// <summary>
   /// This target stage is set at the start of OnInit and read by UpdateResourceTables, so it must
   /// be assigned before that call.
   /// </summary>
   int m_NewStage;

   protected override void OnInit()
   {
      m_NewStage = building.CurrentStage + 1;
      CDralaviaDebug.Assert(desc.IsUpgradable(m_NewStage), "CBuildingInfoComponentUpgrade has been initialized, but the building cannot be upgraded!");

      m_ResList = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResCostsTemplate");
      UpdateResourceTables();
      
      if (desc.purposeIcon != null)
      {
         CGuiImage imgPurposeIcon = CUnityUtils.FindScript<CGuiImage>(gameObject, "PurposeIconImage");
         int purposeIconId = imgPurposeIcon.Sprite.GetSpriteIdByName(desc.purposeIcon);
         imgPurposeIcon.Sprite.SwitchCollectionAndSprite(imgPurposeIcon.Sprite.collection, purposeIconId);
      }
      else
      {
         CDralaviaDebug.LogError("No purposeIcon set for building " + desc.m_Id);
      }
      
      // efficiency of next upgrade stage
      CGuiTextBox efficiencyText = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "EfficiencyTxt");
      efficiencyText.renderer.material = CGuiHelper.GreenOutlineTextMaterial;

      // Efficienty change in percent
      float stageEfficiency = desc.m_Stages[m_NewStage].efficiency;
      // Efficiency is shown relative to 100 percent: 1.15 gives 15, shown as +15%; 0.9 gives -10%;
      // exactly 1 gives +0%.
      int efficientcyIncrease= Mathf.RoundToInt(stageEfficiency * 100.0f - 100.0f);
      efficiencyText.Text = efficientcyIncrease.ToString() + "%";
      if (efficientcyIncrease >= 0)
      {
         efficiencyText.Text = "+" + efficiencyText.Text;
      }

      CGuiElement lockedGui = CUnityUtils.FindScript<CGuiElement>(gameObject, "Locked");
      CGuiElement upgradeBGGui = CUnityUtils.FindScript<CGuiElement>(gameObject, "UpgradeBg");
      CGuiTextBox lockedText = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Locked");

      CEntityStageDescription stageDesc = desc.GetStageDescription(m_NewStage);
      int requiredLevel = stageDesc.constructionDesc.requiredLevel;
      // When the player's level is below the stage's required level, the locked overlay appears
      // with the required level, the background is desaturated to 0.25 and the upgrade button's
      // next state is set to disabled.
      if (CPlayerManager.Instance.Level < requiredLevel)
      {
         lockedGui.RenderActive = true;
         lockedText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(20000, requiredLevel);

         CGuiImageSliced backGroundImage = upgradeBGGui.GetComponent<CGuiImageSliced>();
         CGuiHelper.SetSaturation(backGroundImage.gameObject, 0.25f);

         CGuiButton btnUpgrade = CUnityUtils.FindScript<CGuiButton>(gameObject, "BtnUpgrade");
         btnUpgrade.NextState = CStateObjects.EState.STATE_DISABLED;
      }
      else
      {
         lockedGui.RenderActive = false;
      }
   }

   // initialize building resources needed for upgrade
   private void UpdateResourceTables()
   {
      // Costs and time both come from the new stage, not the current one.
      CResourceTable cost = desc.GetStageResourceCosts(m_NewStage);

      // Production time and cost
      SRTimeSpan time = desc.GetStageTime(m_NewStage);
      m_ResList.AddResourceIcon(CRTypes.EResourceType.ENERGY, -1, "1");
      m_ResList.AddResourceIcon(CRTypes.EResourceType.TIME, -1, time.GetTimeString());

      if (cost != null)
      {
         for (int idx = 0; idx < cost.GetNumRows(); ++idx)
         {
            CResourceTable.CTableRow item = cost.GetRow(idx);
            Material iconMaterial = null;
            // A cost row turns red when it asks for more than the player holds; an equal amount
            // stays normal.
            if (item.amount > CPlayerManager.Instance.GetResourceAmount(item.type))
            {
               iconMaterial = CGuiHelper.RedTextMaterial;
            }
            CGuiResourceIcon icon = m_ResList.AddResourceIcon(item, iconMaterial);
            CGuiTextBox rcText = CUnityUtils.FindScript<CGuiTextBox>(icon.RCButton.gameObject, "TB_RCBuy");
            CDralaviaDebug.Assert(rcText != null, "CGuiTextBox named TB_RCBuy is missing.");
            rcText.Text = "10"; // Debug set Rc cost to 10
         }
      }
      else
      {
         // Without a cost table only energy and time are listed, and an error names the building
         // id and stage.
         CDralaviaDebug.LogError("There are no resource costs defined for building id " + building.DescriptionContainer.Id + " stage " + m_NewStage);
      }
   }

   public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
   {
      base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
      if( _eState != CStateObjects.EState.STATE_PRESSED )
      {
         // The handler acts on release: the incoming state is not pressed while the button is
         // still pressed with the pointer over it, and the event id is BtnUpgrade.
         if( _Button.State == CStateObjects.EState.STATE_PRESSED && _Button.GetMouseOver() &&
            _EventIdentifier == "BtnUpgrade" )
         {
            bool needMoreResources = building.TryBeginUpgrade();
            if( needMoreResources == true )
            {
               // The menu closes only when TryBeginUpgrade returns true.
               m_buildingInfoMenu.CloseSelf();
            }
         }
      }
   }
}
}
