/*
 * Drives the production part of a built building's panel. OnInit finds the cost and output lists
 * and fills them from the building's resource producer, and the production button starts a run.
 * The cost list shows a fixed energy cost of one, the production time and each input, marked red
 * when the player holds less than needed. Output amounts are scaled by stage efficiency. Pressing
 * the button first checks that no raw-material output is already at its storage limit, then asks
 * the building to start production.
 */
using System;
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
/// <summary>
/// This component is displayed with harbor buildings that are built.
/// It offers the GUI to start a production and cancel a production, also showing resources necessary/produced
/// </summary>
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentProduction : CBaseBuildingInfoComponent
{
   CGuiResourceList m_ResListInput;
   CGuiResourceList m_ResListOutput;


   protected override void OnInit()
   {
      // Both lists must be found before UpdateResourceTables runs, since it writes into them.
      m_ResListInput = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResCostsTemplate");
      m_ResListOutput = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
      UpdateResourceTables();
      
      // hack to set correct localized string id
      CGuiTextBox btnProd = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_StartProduction");
      // Yacht harbors get loca id 25 on the start button; every other building gets 21.
      btnProd.LocaId = building is CEntityYachtHarbor ? 25 : 
                                                     21;
   }

   // takes care of correct display of resource list, misc production info
   private void UpdateResourceTables()
   {
      // Production time
      CResourceProducer producer = building.GetProducer<CResourceProducer>();
      m_ResListInput.AddResourceIcon(CRTypes.EResourceType.ENERGY, -1, "1");
      m_ResListInput.AddResourceIcon(CRTypes.EResourceType.TIME, -1, producer.TimeSpan.GetTimeString());

      // Requires
      if (producer.inTable != null)
      {
         for (int idx = 0; idx < producer.inTable.GetNumRows(); ++idx)
         {
            CResourceTable.CTableRow item = producer.inTable.GetRow(idx);
            Material iconMaterial = null;
            // An input is flagged red when the required amount exceeds the stock, e.g. needing 5
            // with 4 in store; equal amounts stay normal.
            if (item.amount > CPlayerManager.Instance.GetResourceAmount(item.type))
            {
               iconMaterial = CGuiHelper.RedTextMaterial;
            }
            CGuiResourceIcon icon = m_ResListInput.AddResourceIcon(item, iconMaterial);

            // Debug set Rc cost to 10
            CGuiTextBox rcText = CUnityUtils.FindScript<CGuiTextBox>(icon.RCButton.gameObject, "TB_RCBuy");
            CDralaviaDebug.Assert(rcText != null);
            rcText.Text = "10";
         }
      }

      // Produces
      if (producer.outTable != null)
      {
         CEntityDescriptionStationary desc = building.DescriptionContainer.StationaryDescription;
         float stageEfficiency = desc.GetStageEfficiency(building.CurrentStage);
         for (int idx = 0; idx < producer.outTable.GetNumRows(); ++idx)
         {
            CResourceTable.CTableRow item = producer.outTable.GetRow(idx);
            if (item.chance == 1f) // skip relative chance production (resource duplication)
            {
               CResourceItemData itemData = new CResourceItemData(item.type, item.amount);

               // Each output is multiplied by the producer's effective efficiency for its type at
               // the current stage, e.g. an amount of 10 at 1.2 shows +12.
               float itemEfficiency = producer.GetEffectiveEfficiency(itemData.type, stageEfficiency);
               itemData.multiplyAmount(itemEfficiency);
               m_ResListOutput.AddResourceIcon(itemData.type, -1, "+" + itemData.amount.ToString());
            }
         }
      }
   }

   public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
   {
      base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
      // The handler acts on release: the incoming state is not pressed while the button is still
      // pressed with the pointer over it.
      if (_eState != CStateObjects.EState.STATE_PRESSED)
      {
         if (_Button.State == CStateObjects.EState.STATE_PRESSED && _Button.GetMouseOver() &&
            _EventIdentifier == "BtnProduction")
         {
            bool holdUp = DidReachMaxAmount();
            if (holdUp == true)
            {
               bool needMoreResources = building.TryStartResourceProduction();
               if (needMoreResources == true)
               {
                  // The menu closes only when TryStartResourceProduction returns true; otherwise
                  // it stays open.
                  m_buildingInfoMenu.CloseSelf();
               }
            }
         }
      }
   }

   /// <summary>
   /// Returns false and shows the capacity dialog for the first raw-material output whose stock is
   /// at or above its limit; non-raw outputs, rows with a chance other than 1 and a missing output
   /// table all lead to true.
   /// </summary>
   private bool DidReachMaxAmount() 
   {
      CResourceProducer producer = building.GetProducer<CResourceProducer>();
      if (producer.outTable != null)
      {
         for (int idx = 0; idx < producer.outTable.GetNumRows(); ++idx)
         {
            CResourceTable.CTableRow item = producer.outTable.GetRow(idx);
            if (item.chance == 1f) // skip relative chance production (resource duplication)
            {
               if (CRTypes.IsRawMaterial(item.type) == false)
               {
                  continue;
               }
               if( CPlayerManager.Instance.GetResourceAmount(item.type) >= 
                  CPlayerManager.Instance.GetResourceLimit(item.type) ) 
               {
                  CDialogHelper.ShowCapacityLimitReachedDialog(item);
                  return false;
               }
            }
         }
      }
      return true;
   }
}
}
