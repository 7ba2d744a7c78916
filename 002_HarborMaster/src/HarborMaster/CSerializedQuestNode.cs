/*
 * Holds a quest node as an open map of keys to raw JSON values, plus a persistent flag taken from
 * the "p" key. Values are set through the indexer or the typed Add overloads, which wrap each
 * value in a JSONData and overwrite any existing key. ToJSON writes every entry back, and
 * ToJSONDiff always returns the full node.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedQuestNode : ISerializable
	{
		public int uid;

		public bool isPersistent;
		private Dictionary<string,JSONNode> m_kData = new Dictionary<string, JSONNode>();

		public CSerializedQuestNode()
		{
		}

		public virtual int uniqueId { get { return uid; } }
		public JSONNode this[string key]
		{
			get
			{
				if (m_kData.ContainsKey(key))
					return m_kData[key];

				return null;
			}
			set
			{
				if (m_kData.ContainsKey(key))
					m_kData[key] = value;
				else
					m_kData.Add(key, value);
			}
		}

		public void Add(string key, int value)
		{
			JSONNode node = new JSONData(value);
			this[key] = node;
		}

		public void Add(string key, bool value)
		{
			JSONNode node = new JSONData(value);
			this[key] = node;
		}

		public void Add(string key, string value)
		{
			JSONNode node = new JSONData(value);
			this[key] = node;
		}

		public void Add(string key, float value)
		{
			JSONNode node = new JSONData(value);
			this[key] = node;
		}


		public virtual bool destroyed { get { return false; } }

		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			// get all the data
			foreach (string key in _node.Keys)
			{
				// Dictionary.Add throws ArgumentException on a repeated key, so FromJSON expects
				// an instance that has no entries for the incoming keys.
				m_kData.Add(key, _node[key]);
			}

			// get the one value we know if node is persistent
			if (_node["p"] != null)
				isPersistent = true;
		}

		public JSONNode ToJSON()
		{
			JSONNode node = new JSONClass();

			ToJSON(node);

			return node;
		}

		protected void ToJSON(JSONNode node)
		{
			foreach (KeyValuePair<string, JSONNode> kvp in m_kData)
			{
				node[kvp.Key] = kvp.Value;
			}

			// add isPersistent
			if (isPersistent)
				node["p"].AsBool = true;
		}

		public virtual JSONNode ToJSONDiff( ISerializable _other )
		{
			return ToJSON();
		}

		public ISerializable Clone()
		{
			CSerializedQuestNode clone = new CSerializedQuestNode();
			
			clone.uid = this.uid; // int is a value type
			// The entries share the same JSONNode objects as this node.
			foreach (KeyValuePair<string, JSONNode> kvp in m_kData)
			{
				clone[kvp.Key] = kvp.Value;
			}

			return clone;
		}
	}
}
