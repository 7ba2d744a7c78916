// SimpleJSON (outside code the game holds in part): written here from its callers in the five parts.
using System.Collections.Generic;
using System.Text;
using HarborMaster;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON object; keys keep the order they were added in.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        /// <summary>
        /// A missing key reads as a JSONLazyNode, which equals null and attaches itself on write.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Dict.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return new JSONLazyNode(this, aKey);
            }
            set { m_Dict[aKey] = value; }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        public override IEnumerable<string> Keys
        {
            get { return m_Dict.Keys; }
        }

        /// <summary>
        /// Adds the item, or replaces the one already under the key.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_Dict[aKey] = aItem;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                if (sb.Length > 1)
                {
                    sb.Append(',');
                }
                sb.Append(Quote(pair.Key)).Append(':');
                sb.Append((object)pair.Value == null ? "null" : pair.Value.ToString());
            }
            return sb.Append('}').ToString();
        }

        public override string ToString(string aPrefix)
        {
            if (m_Dict.Count == 0)
            {
                return "{}";
            }
            string inner = aPrefix + "    ";
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                if (sb.Length > 1)
                {
                    sb.Append(',');
                }
                sb.Append('\n').Append(inner).Append(Quote(pair.Key)).Append(" : ");
                sb.Append((object)pair.Value == null ? "null" : pair.Value.ToString(inner));
            }
            return sb.Append('\n').Append(aPrefix).Append('}').ToString();
        }
    }
}
