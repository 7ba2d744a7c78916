/*
 * Fills a storage building's panel. The building's class id picks one of four storage types, which
 * sets the icon sprite, resource type, harbor value and description text id. The harbor value for
 * that type, scaled by stage efficiency, is shown as added capacity, and the player's stock
 * against the limit for that resource fills the bar. With no building, stage 1 is used and the bar
 * is hidden.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentStorage : CBaseBuildingInfoComponent
{
   protected override void OnInit()
   {
      SetUpFilling();
   }

   // initialize storage filling, metal text etc
   private void SetUpFilling()
   {
      // These defaults stay in place when the class id matches none of the four storage types: no
      // bonus, NONE types and text id -1.
      float storageBonus = 0f;
      CRTypes.EResourceType resourceType = CRTypes.EResourceType.NONE;
      int descriptionId = -1;
      CRTypes.EHarborValue harborValueType = CRTypes.EHarborValue.NONE;


      CGuiImage barImageBg = CUnityUtils.FindScript<CGuiImage>(gameObject, "FillbarStorageBG");
      CDralaviaDebug.Assert( barImageBg != null );

      CGuiImage barImageFg = CUnityUtils.FindScript<CGuiImage>(gameObject, "FillbarStorage");
      CDralaviaDebug.Assert(barImageFg != null);

      CGuiImage iconImage = CUnityUtils.FindScript<CGuiImage>(gameObject, "StorageIcon");
      CDralaviaDebug.Assert(iconImage != null);


      CProgressBarWithBG progressBar = new CProgressBarWithBG();
      progressBar.Init(barImageBg, barImageFg, false, EUVMode.EXTEND, EVertMode.CENTERED);
      // The bar starts at half; SetStorageFilling either replaces this value or hides the bar.
      progressBar.SetValueNormalized( 0.5f );

      CGuiTextBox progressText = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "StorageText");
      CDralaviaDebug.Assert(progressText != null);

      CGuiResourceList resInfo = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
      CDralaviaDebug.Assert(resInfo != null);

      int currentLevel = (building == null ? 1 : building.CurrentStage);

      // Determine the type to display
      CHarborValuesDescription desc = this.desc.GetHarborValuesDescription();
      // currentLevel falls back to 1 without a building, so this reads stage 1's efficiency.
      float stageEfficiency = this.desc.GetStageDescription(currentLevel).efficiency;

      // Class ids are compared against the factory's id for each storage entity type; the checks
      // run in order and stop at the first match.
      if (this.desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityStorageCoal)))
      {
         CUnityUtils.ChangeSpriteSameCollection(iconImage.Sprite, "icon_STORAGE_COAL");
         resourceType = CRTypes.EResourceType.COAL;
         harborValueType = CRTypes.EHarborValue.STORAGE_COAL;
         descriptionId = 104;

         // calculate building efficiency
         desc.GetHarborValue(CRTypes.EHarborValue.STORAGE_COAL, ref storageBonus);
      }

      else if( this.desc.m_ClassId == CEntityFactory.GetTypeId(typeof( CEntityStorageOil)) )
      {
         CUnityUtils.ChangeSpriteSameCollection(iconImage.Sprite, "icon_STORAGE_OIL"); 
         resourceType = CRTypes.EResourceType.OIL;
         harborValueType = CRTypes.EHarborValue.STORAGE_OIL;
         descriptionId = 105;

         // calculate building efficiency
         desc.GetHarborValue(CRTypes.EHarborValue.STORAGE_OIL, ref storageBonus);               
      }
      else if( this.desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityStorageOre)) )
      {
         CUnityUtils.ChangeSpriteSameCollection(iconImage.Sprite, "icon_STORAGE_ORE");
         resourceType = CRTypes.EResourceType.ORE;
         harborValueType = CRTypes.EHarborValue.STORAGE_ORE;
         descriptionId = 106;

         // calculate building efficiency
         desc.GetHarborValue(CRTypes.EHarborValue.STORAGE_ORE, ref storageBonus);            
      }
      else if( this.desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityStorageWood))  )
      {
         CUnityUtils.ChangeSpriteSameCollection(iconImage.Sprite, "icon_STORAGE_WOOD");
         resourceType = CRTypes.EResourceType.WOOD;
         harborValueType = CRTypes.EHarborValue.STORAGE_WOOD;
         descriptionId = 107;

         // calculate building efficiency
         desc.GetHarborValue(CRTypes.EHarborValue.STORAGE_WOOD, ref storageBonus);            
      }


      // calculate the maxmimum amount of space that is
      // is added to the players overall capatciy
      storageBonus *= stageEfficiency;

      // quick hack for some strange float rounding probs 
      int spaceAmount = Mathf.RoundToInt(storageBonus);

      string spaceText = string.Empty;

      // A non-negative amount, e.g. 550 from a bonus of 500 at efficiency 1.1, uses loca id 30100;
      // a negative one uses 30101.
      if( spaceAmount >= 0 )
      {
         spaceText = CSingleton<CDralaviaLocaManager>.GetInstance().Get( 30100, spaceAmount ); 
      }
      else
      {
         spaceText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30101, spaceAmount);
      }

      // The capacity text is shown next to the harbor value's icon.
      resInfo.AddResourceIcon(harborValueType, spaceText);

      // Set Resource Text
      SetStorageFilling(resourceType, progressBar, progressText);

      // Set Text describing the increase in storage capatiy
      string storageString = CSingleton<CDralaviaLocaManager>.GetInstance().Get(descriptionId);
      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");
      // The resource name text from descriptionId fills the first slot of the description, and the
      // rounded capacity fills the second.
      tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30210, storageString, spaceAmount);
   }

   // finaly set filling amount of contained resource
   private void SetStorageFilling(CRTypes.EResourceType _resource, CProgressBarWithBG _bar, CGuiTextBox _text )
   {
      // Without a building only the bar is hidden; the text box keeps whatever it already held.
      if( building == null )
      {
         _bar.Visible = false;
      }
      else
      {
         CPlayerManager playerManager = CPlayerManager.Instance;

         int currentAmount = playerManager.GetResourceAmount(_resource);
         int maxAmount = playerManager.GetResourceLimit(_resource);
         
         _text.Text = currentAmount.ToString() + "/" + maxAmount.ToString();

         // Stock over limit is clamped to 0..1, e.g. 300/400 gives 0.75 and 450/400 gives a full
         // bar.
         float amountRel = (float)currentAmount / maxAmount;
         amountRel = Mathf.Clamp(amountRel, 0f, 1f);
         _bar.SetValueNormalized(amountRel);
      }
   }
}
}
