/*
 * Holds a KPI record made of an integer type plus a string-keyed data map, which is written under
 * "d" as a JSON object. Records created in code get ids from a static counter starting at 0.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedKPI : ISerializable
	{
		public int type;
		public Dictionary<string, object> userdata = new Dictionary<string, object>();
	
		private static int globalUid = -1;
		private int m_uid = -1;
		
		public int uniqueId { get { return m_uid; } }
		public bool destroyed { get { return false; } }

		// for createAction
		public CSerializedKPI()
		{
			m_uid = ++globalUid;
		}
		
		// for loading actions
		public CSerializedKPI( JSONNode _node )
		{
			FromJSON( _node, true );
		}

		#region ISerializable

		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			type = _node["t"].AsInt;

			// Keys are merged into the existing map, so entries absent from the node are kept, and
			// loaded values are stored as strings.
			foreach (string key in _node["d"].Keys)
			{
				userdata[key] = _node["d"][key].Value;
			}
		}

		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}

		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONNode node = new JSONClass();
			
			node["t"].AsInt = type;

			JSONClass data = new JSONClass();
			foreach(KeyValuePair<string, object> kvp in userdata)
			{
				// Every value is written through ToString, so a value of 5 becomes "5" and reads
				// back as that string.
				data[kvp.Key] = kvp.Value.ToString();
			}

			node["d"] = data;

			return node;
		}

		public ISerializable Clone()
		{
			return new CSerializedKPI( ToJSON() );
		}
		
		#endregion	

	}
}
