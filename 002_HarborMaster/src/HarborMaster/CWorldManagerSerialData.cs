/*
 * Wraps the saved list of world location progress entries and maps it to and from JSON under the
 * key "w".
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CWorldManagerSerialData
	{
		public CSerializedEntityList<CSerializedWorldLocationProgress>	worldLocationProgress = new CSerializedEntityList<CSerializedWorldLocationProgress>();
		
		//--------------------------------------------------------------------------------
		// serialization
		
		public CWorldManagerSerialData()
		{
		}
		
		public CWorldManagerSerialData(SimpleJSON.JSONNode _node)
		{
			// Replaces the empty default list with the one read from "w"; ToJSON writes the same
			// key, so both must change together.
			worldLocationProgress = CSerializedEntityList<CSerializedWorldLocationProgress>.FromJSON(_node.GetProp("w"), true);
		}

		public JSONNode ToJSON()
		{
			JSONNode res = new JSONClass();
			
			//use already built lists
			res["w"] = worldLocationProgress.ToJSON();
			
			return res;
		}
		
	
	}
}
