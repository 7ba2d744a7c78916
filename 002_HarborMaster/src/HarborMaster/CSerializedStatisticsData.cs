/*
 * Stores free-form statistics as a string-to-string dictionary that maps directly onto a flat JSON
 * object. A diff carries only the changed or new keys, and parsing merges those keys into the
 * dictionary.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedStatisticsData : ISerializable
	{
		public Dictionary<string, string> data = new Dictionary<string, string>();

		public CSerializedStatisticsData()
		{
		}

		public CSerializedStatisticsData(JSONNode _node)
		{
			FromJSON(_node, true);
		}

		/// <summary>
		/// A constant 0: there is only a single statistics record to identify.
		/// </summary>
		public int uniqueId { get { return 0; } }

		public bool destroyed
		{
			get { return false; }
		}

		public void FromJSON(JSONNode _node, bool _bComplete)
		{
			try
			{
				// Each key in the node overwrites the matching entry with its string Value. Keys
				// that are not in the node are kept, so a diff is merged in rather than replacing
				// the dictionary.
				foreach (string key in _node.Keys)
				{
					if (_node[key] != null || _bComplete)
						data[key] = _node[key].Value;
				}
			}
			catch (JSONException e)
			{
				throw new JSONException("Error parsing JSON CSerializedStatisticsData: " + e.Message + " JSON:" +
				                        _node.ToString());
			}
		}

		public JSONNode ToJSON()
		{
			return ToJSONDiff(null);
		}

		public JSONNode ToJSONDiff(ISerializable _other)
		{
			JSONNode rDiff = new JSONClass();
			var other = _other as CSerializedStatisticsData;
			foreach (var key in data.Keys)
			{
				// A key is emitted when there is no baseline, when the baseline lacks it, or when
				// the values differ. A key that exists only in the baseline produces nothing.
				if (other == null || !other.data.ContainsKey(key) || other.data[key] != data[key])
					rDiff[key] = data[key];
			}
			return rDiff;
		}

		public ISerializable Clone()
		{
			var clone = new CSerializedStatisticsData(ToJSON());
			return clone;
		}
	}
}
