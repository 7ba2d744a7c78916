using System.Text;

namespace Dralavia.Xml
{
    /// <summary>
    /// Node of the XML tree. An element keeps its text in Text; an element with child elements
    /// keeps no text of its own.
    /// </summary>
    public class XmlNode
    {
        public XmlNode(XmlNode _Parent, XmlNodeType _NodeType)
        {
            // The parent is only remembered; AddChild or AddAttribute attaches the node to it.
            mParent = _Parent;
            mNodeType = _NodeType;
            Name = string.Empty;
            Text = string.Empty;
            Attributes = new XmlAttributeCollection();
            mChildNodes = new XmlNodeList();
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public string InnerText
        {
            get { return Text; }
            set { Text = value; }
        }

        public XmlAttributeCollection Attributes { get; set; }

        public XmlNodeList ChildNodes
        {
            get { return mChildNodes; }
        }

        public XmlNodeType NodeType
        {
            get { return mNodeType; }
        }

        public XmlNode ParentNode
        {
            get { return mParent; }
        }

        public void AddChild(XmlNode _Child)
        {
            _Child.mParent = this;
            mChildNodes.Append(_Child);
        }

        public void AppendChild(XmlNode _Child)
        {
            AddChild(_Child);
        }

        public void AddAttribute(XmlNode _Attribute)
        {
            _Attribute.mParent = this;
            Attributes.Add(_Attribute);
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder();
            ToXmlString(string.Empty, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the node as an indented element, one per line; a placeholder node without a
        /// name writes only its children.
        /// </summary>
        public virtual void ToXmlString(string prefix, StringBuilder sb)
        {
            if (string.IsNullOrEmpty(Name))
            {
                foreach (XmlNode child in mChildNodes)
                    child.ToXmlString(prefix, sb);
                return;
            }
            sb.Append(prefix + "<" + Name);
            foreach (XmlNode attr in Attributes)
                attr.ToXmlString(" ", sb);
            if (mChildNodes.Count == 0 && string.IsNullOrEmpty(Text))
            {
                sb.Append("/>\r\n");
                return;
            }
            sb.Append(">");
            if (mChildNodes.Count == 0)
            {
                sb.Append(Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
            }
            else
            {
                sb.Append("\r\n");
                foreach (XmlNode child in mChildNodes)
                    child.ToXmlString(prefix + "\t", sb);
                sb.Append(prefix);
            }
            sb.Append("</" + Name + ">\r\n");
        }

        XmlNode mParent;
        XmlNodeType mNodeType;
        XmlNodeList mChildNodes;
    }
}
