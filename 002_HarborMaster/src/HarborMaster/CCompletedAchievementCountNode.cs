/*
 * Value provider that counts the active achievements reporting IsDone and writes that count to its
 * Count output on each Update.
 */
namespace HarborMaster
{
	/// <summary>
    /// This node will calculate the completed achievement count.
    /// </summary>
    [NodeEditorAttribute("Completed Achievement Count", "Value Provider/")]
    [NodeOutputContactAttribute("Count", typeof(CIntContact))]
    public class CCompletedAchievementCountNode : CQuestNode
    {
        public override void Update()
        {
            base.Update();

            int countCompleted = 0;
            // Only achievements in the manager's ActiveAchievements are considered; with none
            // active, the output is 0.
            foreach (CAchievement currAchievement in CAchievementManager.Instance.ActiveAchievements.Values)
            {
                if (currAchievement.IsDone)
                {
                    countCompleted++;
                }
            }

            CIntContact outputContact = GetOutput("Count") as CIntContact;
            outputContact.Value = countCompleted;
        }
    }
}
