namespace HarborMaster
{
	/// <summary>
	/// The node sets all of its outputs to true on every update.
	/// </summary>
    [NodeEditor("Start", "Events/")]
    [NodeOutputContact("Default", typeof(CBoolContact))]
    public class CQuestStartNode : CQuestNode
    {
        /// <summary>
        /// Every boolean output is set to true on every update. Outputs of any other type are
        /// skipped.
        /// </summary>
        public override void Update()
        {
            base.Update();

            foreach( var it in m_Outputs )
            {
				CGenericNodeContactValue<bool> contact = it as CGenericNodeContactValue<bool>;
                if (contact != null)
				{
					contact.Value = true;
				}
            }
        }
    }
}
