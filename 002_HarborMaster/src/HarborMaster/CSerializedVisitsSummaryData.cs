/*
 * Collects the visitor ids and gained resources from a visits summary node.
 */
using System.Collections.Generic;
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedVisitsSummaryData
	{
		public List<string> visitorPlayerIds = new List<string>();
		public List<CResourceItemData> gainedResources = new List<CResourceItemData>();

		public CSerializedVisitsSummaryData()
        {
        }

		/// <summary>
		/// Entries are appended to the existing lists. A missing "visitors" or "r" key leaves that
		/// list as it is.
		/// </summary>
		internal void FromJSON(JSONNode _node)
		{
			var visitors = _node["visitors"];
			int visitorIdx;

			if (visitors != null)
			{
				for (visitorIdx = 0; visitorIdx < visitors.Count; ++visitorIdx)
				{
					visitorPlayerIds.Add(visitors[visitorIdx].Value);
				}
			}

			var resources = _node["r"];
			
			if (resources != null)
			{
				for (int resIdx = 0; resIdx < resources.Count; resIdx++)
				{
					// Each array element is parsed by the CResourceItemData constructor.
					var res = new CResourceItemData(resources[resIdx]);
					gainedResources.Add(res);
				}
			}
		}
	}
}
