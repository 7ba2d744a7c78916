/*
 * Collect-reward node that rebuilds its resource table from the rows of its reward input contacts
 * on every Update and again just before OnTrigger. Because of this, the table is never loaded from
 * or written to XML.
 */
using Dralavia.Xml;
using HarborMaster;

namespace HarborMaster
{
	public class CQuestDynamicRewardNode : CQuestCollectRewardNode
	{
		public override void Update ()
		{
			base.Update ();
			UpdateTable();
		}
		
		protected override void OnTrigger()
		{
			UpdateTable ();
			base.OnTrigger();
		}
		
		void UpdateTable()
		{
			CResourceTable resourceTable = new CResourceTable();
			foreach (CNodeContact contact in InputNodes)
			{	
				CQuestRewardContact contactData = contact as CQuestRewardContact;
				if (contactData != null)
				{
					resourceTable.AddRow(contactData.GetTableRow());
					
				}
			}
			m_ResourceTable = resourceTable;
			
		}
		
		protected override bool SerializeResourceTable
		{
			get { return false; }
		}
		
	}
}
