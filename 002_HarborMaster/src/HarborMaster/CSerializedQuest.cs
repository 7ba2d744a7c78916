/*
 * Holds a quest's status flags, its version and a map from integer node ids to
 * CSerializedQuestNode entries, and converts them to and from JSON. FromJSON keeps the raw loaded
 * node so GetNodes can return its "n" child, and rebuilds the node map from that child. ToJSONDiff
 * ignores _other and writes a record whose size depends on the done and persistent flags. Nodes
 * can also be added in code through AddSerializedNode.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedQuest : ISerializable
	{
		public int uid;

		public int versionNumber;
		public bool isDone;
		public bool isPersistent;
		public bool isNew;
		private JSONNode m_kNodes;
		private Dictionary<int,CSerializedQuestNode> m_kQuestData = new Dictionary<int, CSerializedQuestNode>();

		public CSerializedQuest()
		{
		}

		// for loading quests
		public CSerializedQuest( JSONNode _node )
		{
			FromJSON( _node, true );
		}

		public int uniqueId { get { return uid; } }
		public bool destroyed { get { return false; } }

		public JSONNode GetNodes()
		{
			// Returns null until FromJSON has run, and the result reflects the last loaded JSON
			// rather than nodes added later.
			return m_kNodes != null ? m_kNodes["n"] : null;
		}

		#region ISerializable

		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			try
			{
				m_kNodes = _node;
				uid = _node.GetProp("u").AsInt;

				if( _node["d"] != null ) isDone  = _node["d"].AsBool;
				if( _node["p"] != null ) isPersistent		= _node["p"].AsBool;
				if( _node["v"] != null ) versionNumber		= _node["v"].AsInt;
				// a quest without the new tag counts as new
				if( _node["s"] != null ) isNew				= _node["s"].AsBool;
				else isNew									= true;

				// build quest data
				if (_node["n"] != null && _node["n"].Count > 0)
				{
					// The map is replaced only when "n" has entries, so an empty or absent "n"
					// keeps the existing nodes.
					m_kQuestData = new Dictionary<int, CSerializedQuestNode>();

					foreach (string key in _node["n"].Keys)
					{
						int intKey = -1;
						Int32.TryParse(key, out intKey);

						if (intKey == -1)
							throw new JSONException("Quest node key must be an integer: " + key);

						m_kQuestData[intKey] = new CSerializedQuestNode();
						m_kQuestData[intKey].FromJSON(_node["n"][key], true);
					}
				}
			}
			catch( JSONException e )
			{
				throw new JSONException( "Error parsing JSON QuestData: " + e.Message + " JSON:" + _node.ToString() );
			};
		}

		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}

		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONNode node = new JSONClass();
			
			node["u"].AsInt = uid;
			node["d"].AsBool = isDone;

			// Example: a done quest that is not persistent writes only {"u":...,"d":true}, with no
			// version, no new flag and no nodes.
			if( !isDone )
			{
				node["v"].AsInt = versionNumber;
				node["s"].AsBool = isNew;
			}

			if (isPersistent)
			{
				node["p"].AsBool = isPersistent;
			}

			if( !isDone || isPersistent )
			{
				JSONClass json = new JSONClass();
				foreach (KeyValuePair<int, CSerializedQuestNode> kvp in m_kQuestData)
				{
					if (kvp.Value != null)
					{
						// send every node of an open quest, but only the persistent
						// nodes of a done quest
						if (!isDone || kvp.Value.isPersistent)
						{
							json[kvp.Key.ToString()] = kvp.Value.ToJSON();
						}
					}
				}

				node["n"] = json;

			}

			return node;
		}

		public void AddSerializedNode(int id, CSerializedQuestNode serialized)
		{
			if (!m_kQuestData.ContainsKey(id))
			{
				// A duplicate id is logged and the first entry is kept.
				m_kQuestData.Add(id, serialized);
			}
			else
			{
				CDralaviaDebug.LogError("Serialized Quest '" + uid + "' already contains a serialization for id " + id);
			}
		}

		public ISerializable Clone()
		{
			return new CSerializedQuest( ToJSON() );
		}
		
		#endregion	

	}

}
