
namespace HarborMaster
{
    /// <summary>
    /// A node that checks if all items have been discovered at every world location.
    /// </summary>
    [NodeEditorAttribute("All Items Discovered", "Value Provider/")]
    [NodeOutputContactAttribute("All Items Discovered", typeof(CBoolContact))]
    public class CAllItemsDiscoveredNode : CQuestNode
    {
        public override void Update()
        {
            base.Update();

            CBoolContact outputContact = GetOutput("All Items Discovered") as CBoolContact;

            bool ret = true;

            // Checks world locations 0 to 37 by enum cast and stops at the first one not fully
            // discovered, which leaves ret false.
            for (int i = 0; i < 38; ++i)
            {
                ret = CWorldManager.Instance.AllItemsDiscoveredAtLocation((CRTypes.EWorldLocation) i);

                if (ret == false)
                {
                    break;
                }
            }

            outputContact.Value = ret;
        }
    }
}
