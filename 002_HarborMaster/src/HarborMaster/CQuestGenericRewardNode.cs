/*
 * Collect-reward node that takes its resource table directly from the ResourceTable input contact
 * on every Update and before OnTrigger, so the table is not stored in XML.
 */
using HarborMaster;

namespace HarborMaster
{
	public class CQuestGenericRewardNode : CQuestCollectRewardNode
	{
		public override void Update ()
		{
			base.Update ();
            this.UpdateTable();
		}
        
        protected override void OnTrigger()
        {
            this.UpdateTable();
            base.OnTrigger();
        }

        void UpdateTable()
        {
            CGenericNodeContactValue<CResourceTable> outResourceTable = GetInput("ResourceTable") as CGenericNodeContactValue<CResourceTable>;

            m_ResourceTable = outResourceTable.Value;
        }

        protected override bool SerializeResourceTable
        {
            get { return false; }
        }
		
	}
}
