/// <summary>
/// A quest that ended, with its result, as queued by COnQuestEndedNode.
/// </summary>
public struct TQuestEnded
{
	public CQuest quest;
	public bool successful;
}
