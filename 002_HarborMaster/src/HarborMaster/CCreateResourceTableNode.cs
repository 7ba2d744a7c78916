/*
 * Publishes the resource table kept by its dynamic-resources base class as the Resource Table
 * output on each Update, leaving the table unchanged.
 */
namespace HarborMaster
{
    /// <summary>
    /// Node that provides its resource table as output.
    /// </summary>
    [NodeEditorAttribute("Create Resource Table", "Quest/")]
    [NodeOutputContactAttribute("Resource Table", typeof(CResourceContact))]
    public class CCreateResourceTableNode : CQuestDynamicResourcesNode
    {
        public override void Update()
        {
            base.Update();

            CGenericNodeContactValue<CResourceTable> outputContact = GetOutput("Resource Table") as CGenericNodeContactValue<CResourceTable>;

            // The null check skips the assignment when the output is missing or is another contact
            // type.
            if (outputContact != null)
            {
                outputContact.Value = ResourceTable;
            }
        }

        protected override void AdjustResources()
        {
            // NOP
        }
    }
}
