/// <summary>
/// Base of the nodes that feed values into a quest graph from the game (value providers); they
/// have outputs only.
/// </summary>
public class CQuestInputNode : CQuestNode
{
}
