/*
 * Fills the part of the building panel shared by every building: title and info text by loca id, a
 * current/max level readout, and the shop image taken from the first stage's prefab name.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
/// <summary>
/// This component represents the general description that is shared by all buildings
/// </summary>
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentGeneral : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      CGuiTextBox tbName = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Titel");
      tbName.LocaId = desc.m_LocaId;

      CGuiTextBox tbInfo = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "ObjectInfoTxt");
      tbInfo.LocaId = desc.m_DescriptionLocaId;

      int currentLevel = 1;
      // Stage entries count from index 1, so a stage array of length 4 gives a max level of 3.
      int maxLevel = desc.m_Stages.Length - 1;

      if (building != null)
      {
         currentLevel = building.CurrentStage;
      }

      // not present if building's max level is 1
      if (maxLevel > 1)
      {
         CGuiTextBox tbLevelCurrent = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "CurLvlTxt");
         tbLevelCurrent.Text = currentLevel.ToString();

         CGuiTextBox tbLevelMax = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "MaxLvlTxt");
         tbLevelMax.Text = "/" + maxLevel.ToString();
      }
      else
      {
         // With a single level, the level icon is both disabled and hidden instead of showing 1/1.
         CGuiElement levelIcon = CUnityUtils.FindScript<CGuiElement>(gameObject, "IconLvl");
         levelIcon.Enabled = false;
         levelIcon.RenderActive = false;
      }

      // building image
      CEntityStageDescription stageDesc = desc.m_Stages[1];
      CGuiImage image = CUnityUtils.FindScript<CGuiImage>(gameObject, "ObjectImage");

      // The image always comes from stage 1, whatever the current level; a prefab named X needs a
      // sprite named X_shopImage.
      int spriteId = image.Sprite.GetSpriteIdByName(stageDesc.m_PrefabName + "_shopImage");
      image.Sprite.spriteId = spriteId;
   }
}
}
