// SimpleJSON (outside code the game holds in part): written here from its callers in the five parts.
using System.Collections.Generic;
using System.Text;
using HarborMaster;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        /// <summary>
        /// An index out of range reads as a JSONLazyNode, which equals null and appends itself on
        /// write; setting such an index appends.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    return new JSONLazyNode(this);
                }
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    m_List.Add(value);
                }
                else
                {
                    m_List[aIndex] = value;
                }
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// Appends; an array ignores the key.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append((object)m_List[i] == null ? "null" : m_List[i].ToString());
            }
            return sb.Append(']').ToString();
        }

        public override string ToString(string aPrefix)
        {
            if (m_List.Count == 0)
            {
                return "[]";
            }
            string inner = aPrefix + "    ";
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append('\n').Append(inner);
                sb.Append((object)m_List[i] == null ? "null" : m_List[i].ToString(inner));
            }
            return sb.Append('\n').Append(aPrefix).Append(']').ToString();
        }
    }
}
