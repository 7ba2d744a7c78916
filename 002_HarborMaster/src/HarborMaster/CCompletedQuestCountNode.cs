namespace HarborMaster
{
    /// <summary>
    /// Node that calculate the number of completed quests.
    /// </summary>
    [NodeEditorAttribute("Completed Quest Count", "Quest/")]
    [NodeOutputContactAttribute("Count", typeof(CIntContact))]
    public class CCompletedQuestCountNode : CQuestNode
    {
        public override void Update()
        {
            base.Update();

            CIntContact outputCount = GetOutput("Count") as CIntContact;

            // Recomputed on each update; nothing is cached between updates.
            outputCount.Value = CQuestManager.Instance.CountCompletedQuests();
        }
    }
}
