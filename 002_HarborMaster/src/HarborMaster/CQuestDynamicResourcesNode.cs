/*
 * Adjust-resources node whose resource table is rebuilt from its reward input contacts each time
 * ResourceTable is read, replacing the stored table. Input contacts of other types are ignored.
 */
using UnityEngine;

namespace HarborMaster
{
    public class CQuestDynamicResourcesNode : CQuestAdjustResourcesNode
    {
		public override CResourceTable ResourceTable
		{
			get { 
				UpdateResourceTable();
				return base.ResourceTable;
				
			}
		}
		
		protected void UpdateResourceTable()
		{
			//gather inputs
			m_ResourceTable = new CResourceTable();
			foreach (CNodeContact contact in InputNodes)
			{
				CQuestRewardContact contactData = contact as CQuestRewardContact;
				if (contactData != null)
				{
					m_ResourceTable.AddRow(contactData.GetTableRow());
				}
			}
		}
    }
}
