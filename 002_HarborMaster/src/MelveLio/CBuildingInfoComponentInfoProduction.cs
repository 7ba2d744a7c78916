using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;

namespace MelveLio
{
/// <summary>
/// This component is displayed with unbuilt harbor buildings.
/// It displays the resources produced by the building.
/// </summary>
		[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentInfoProduction : CBaseBuildingInfoComponent
{
   /// <summary>
   /// The list filled with output icons in UpdateResourceTables.
   /// </summary>
   CGuiResourceList m_ResListOutput;

   protected override void OnInit()
   {
      CGuiTextBox tbDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Beschreibung");
      // Yacht harbours use a separate description text.
      bool isYachtHarbor = desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityYachtHarbor));
      tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(isYachtHarbor ? 30212 : 30211);
      m_ResListOutput = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
      UpdateResourceTables();
   }

   // builds list of resources that are produced by this building
   private void UpdateResourceTables()
   {
      // Always stage 1, because this panel is for buildings that are not built yet.
      CEntityStageDescription stage = desc.GetStageDescription(1);
      float stageEfficiency = stage.efficiency;
      CResourceTable outTable = desc.GetProducerDescription<CBuildingResourceProducer>().m_outTable;
      if (outTable != null)
      {
         for (int i = 0; i < outTable.GetNumRows(); i++)
         {
            CResourceTable.CTableRow item = outTable.GetRow(i);
            // Only rows with a guaranteed chance of exactly 1 are listed. Chance-based extra
            // output is left out.
            if (item.chance == 1f) // skip relative chance production (resource duplication)
            {
               //Not needed since sailing itself produces XP
               if (item.type == CRTypes.EResourceType.XP)
               {
                  continue;
               }
               // Icons only, with no amounts.
               m_ResListOutput.AddResourceIcon(item.type, -1, string.Empty);
            }
         }
      }
   }
}
}
