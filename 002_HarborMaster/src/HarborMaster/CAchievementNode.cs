namespace HarborMaster
{
	/// <summary>
	/// Base of the nodes that only make sense in an achievement graph.
	/// </summary>
	public class CAchievementNode : CQuestNode
	{
	}
}
