/*
 * Holds the quest manager's saved quests and converts them to and from a JSON object, with the
 * quest list stored under the "q" key.
 */
using SimpleJSON;

namespace HarborMaster {
public class CQuestManagerSerialData
{
	//-------------------------------------------------------------------------
	// Public
	//-------------------------------------------------------------------------
	public CSerializedEntityList<CSerializedQuest>	quests = new CSerializedEntityList<CSerializedQuest>();
	
	//-------------------------------------------------------------------------
	public CQuestManagerSerialData()
	{}
	
	//-------------------------------------------------------------------------
	public CQuestManagerSerialData(JSONNode _node)
	{
		// Reads the list from the same "q" key that ToJSON writes, so the two must change
		// together.
		quests = CSerializedEntityList<CSerializedQuest>.FromJSON(_node.GetProp("q"), true);
	}
	
	//-------------------------------------------------------------------------
	public JSONNode ToJSON()
	{
		JSONNode node = new JSONClass();
		node["q"] = quests.ToJSON();
		return node;
	}
}
}
