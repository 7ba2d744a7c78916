/*
 * Holds the help actions recorded for a visit, parsed from a JSON list.
 */
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedVisitData
	{
		public CSerializedEntityList<CSerializedHelpAction> helpActions = new CSerializedEntityList<CSerializedHelpAction>();

		public CSerializedVisitData()
		{
		}

		public CSerializedVisitData(JSONNode _node)
		{
			FromJSON(_node);
		}

		public void FromJSON(JSONNode _node)
		{
			// Replaces the list wholesale instead of merging into it.
			helpActions = CSerializedEntityList<CSerializedHelpAction>.FromJSON(_node, true);
		}
	}
}
