/*
 * Trigger node that marks an achievement as started: when its quest is added it asks its container
 * for an update, and each Update then sets every bool output contact to true.
 */
namespace HarborMaster
{
	/// <summary>
    /// Start Node returning a bool contact with new achievement state.
    /// </summary>
    [NodeEditorAttribute("Start", "Quest/", IsTriggerNode = true)]
    [NodeOutputContactAttribute("Started", typeof(CBoolContact))]
    public class CAchievementStartedNode : CAchievementNode
    {
        public override void OnQuestAdded(bool _isNew)
        {
            base.OnQuestAdded(_isNew);
            // Tells the parent container that this node needs an update once the quest has been
            // added.
            ParentContainer.NotifyNodeNeedsUpdate(this);
        }

        public override void Update()
        {
            base.Update();

            foreach (CNodeContact contact in m_Outputs)
            {
                // Outputs that are not bool contacts fail the cast and are skipped by the null
                // check.
                CGenericNodeContactValue<bool> boolContact = contact as CGenericNodeContactValue<bool>;
                if (boolContact != null)
                {
                    boolContact.Value = true;
                }
            }
        }
    }
}
