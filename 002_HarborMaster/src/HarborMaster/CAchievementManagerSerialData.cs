/*
 * Wraps the list of serialized achievements for save files and stores it under the JSON key "a" in
 * both directions; the JSON constructor replaces the default empty list with the parsed one.
 */
namespace HarborMaster
{
    using SimpleJSON;

	public class CAchievementManagerSerialData
	{
		public CSerializedEntityList<CSerializedAchievement> achievements =  new CSerializedEntityList<CSerializedAchievement>();

		public CAchievementManagerSerialData()
		{
			
		}

		public CAchievementManagerSerialData(JSONNode _node)
		{
			achievements = CSerializedEntityList<CSerializedAchievement>.FromJSON(_node.GetProp("a"), true);
		}
		
		public JSONNode ToJSON()
		{
			JSONNode toReturn = new JSONClass();
			toReturn["a"] = achievements.ToJSON();
			return toReturn;
		}
	}
}
