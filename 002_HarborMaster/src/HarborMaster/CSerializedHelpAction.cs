/*
 * Holds one help record (who helped, which producer entity and owner were helped, whether it was
 * claimed, and the resources involved) and converts it to and from a short-keyed JSON object. New
 * records take a process-wide increasing id from a static counter, while records rebuilt from JSON
 * are filled in through FromJSON. Clone is a round trip through ToJSON and the loading
 * constructor.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedHelpAction : ISerializable
	{
		public bool claimed = false;
		/// <summary>
		/// Shared by every instance and starts at -1, so the first action created gets id 0, the
		/// second gets 1, and so on.
		/// </summary>
		private static int globalUid = -1;
		private int m_uid = -1;
	
		public int uniqueId { get { return m_uid; } }
		public bool destroyed { get { return false; } }

		public string helperID = string.Empty; // uid of produced
		public int helpedEntityUID = -1; // uid of helped producer
		public string helpedEntityOwnerID = string.Empty;  // uid of user
		public List<CResourceItemData> resourceItemList = new List<CResourceItemData>();

		// for createAction
		public CSerializedHelpAction()
		{
			m_uid = ++globalUid;
		}

		// for loading actions
		public CSerializedHelpAction(JSONNode _node)
		{
			FromJSON( _node, true );
		}

		#region ISerializable

		/// <summary>
		/// Each field is set only when its key is present, so missing keys keep the field defaults.
		/// Resource entries are appended to the current list rather than replacing it.
		/// </summary>
		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			try
			{
				if( _node["c"] != null ) claimed = _node.GetProp("c").AsBool;
				if( _node["h"] != null ) helperID = _node.GetProp("h").Value;
				if( _node["o"] != null ) helpedEntityOwnerID = _node.GetProp("o").Value;
				if( _node["u"] != null ) helpedEntityUID = _node.GetProp("u").AsInt;

				// retrieve list of resource produced
				if (_node["r"] != null)
				{
					JSONNode resourceList = _node["r"];
					for (int i = 0; i < resourceList.Count; i++)
					{
						JSONNode rData = resourceList[i];
						CResourceItemData rItem = new CResourceItemData(rData);
						resourceItemList.Add(rItem);
					}
				}
			}
			catch( JSONException e )
			{
				// Rethrown with the offending JSON attached, so the failing record appears in the
				// message.
				throw new JSONException( "Error parsing JSON CSerializedHelpAction: " + e.Message + " JSON:" + _node.ToString() );
			};
		}

		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}

		/// <summary>
		/// Always writes the full record and ignores _other.
		/// </summary>
		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONClass node = new JSONClass();

			// create basic info
			node["c"].AsBool = claimed;
			node["h"] = helperID;
			node["o"] = helpedEntityOwnerID;

			// write help id in case of help send
			node["u"].AsInt = helpedEntityUID;

			// return resources
			if (resourceItemList.Count > 0)
			{
				node["r"] = new JSONArray();
				for(int i = 0; i < resourceItemList.Count; ++i)
				{
					node["r"].Add( resourceItemList[i].ToJSON() );
				}
			}

			return node;
		}

		public ISerializable Clone()
		{
			return new CSerializedHelpAction( ToJSON() );
		}
		
		#endregion	

	}

}
