using System.Collections.Generic;

namespace Dralavia.Xml
{
    /// <summary>
    /// Ordered list of nodes, looked up by position or by node name.
    /// </summary>
    public class XmlNodeList : List<XmlNode>
    {
        public void Append(XmlNode _Node)
        {
            Add(_Node);
        }

        /// <summary>
        /// Returns the first node with the given name, or null.
        /// </summary>
        public XmlNode GetNamedItem(string _Name)
        {
            foreach (XmlNode node in this)
            {
                if (node.Name == _Name)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Like GetNamedItem, but a missing item throws KeyNotFoundException naming it instead of
        /// returning null.
        /// </summary>
        public XmlNode GetNamedItemSafe(string _Name)
        {
            XmlNode node = GetNamedItem(_Name);
            if (node == null)
                throw new KeyNotFoundException("XML item not found: \"" + _Name + "\"");
            return node;
        }
    }
}
