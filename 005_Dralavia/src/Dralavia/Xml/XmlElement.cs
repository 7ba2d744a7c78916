namespace Dralavia.Xml
{
    public class XmlElement : XmlNode
    {
        public XmlElement(XmlNode _Parent) : base(_Parent, XmlNodeType.Element)
        {
        }

        /// <summary>
        /// Direct child elements with the given name, in document order; empty, never null, when
        /// there are none.
        /// </summary>
        public XmlNodeList GetChildElements(string _Name)
        {
            XmlNodeList list = new XmlNodeList();
            foreach (XmlNode child in ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == _Name)
                    list.Append(child);
            }
            return list;
        }

        public XmlNodeList GetChildElementsSafe(string _Name)
        {
            return GetChildElements(_Name);
        }

        /// <summary>
        /// All descendant elements with the given name, in document order; the element itself is
        /// not included.
        /// </summary>
        public XmlNodeList GetElementsByTagName(string _Name)
        {
            XmlNodeList list = new XmlNodeList();
            CollectElements(this, _Name, list);
            return list;
        }

        static void CollectElements(XmlNode _Node, string _Name, XmlNodeList _List)
        {
            foreach (XmlNode child in _Node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == _Name)
                    _List.Append(child);
                CollectElements(child, _Name, _List);
            }
        }

        /// <summary>
        /// The attribute's text, or an empty string when the element has no such attribute.
        /// </summary>
        public string GetAttribute(string _Name)
        {
            XmlNode attr = Attributes.GetNamedItem(_Name);
            return attr != null ? attr.Text : string.Empty;
        }

        /// <summary>
        /// The attribute's text; a missing attribute throws KeyNotFoundException naming it.
        /// </summary>
        public string GetAttributeSafe(string _Name)
        {
            return Attributes.GetNamedItemSafe(_Name).Text;
        }

        public bool HasAttribute(string _Name)
        {
            return Attributes.GetNamedItem(_Name) != null;
        }
    }
}
