/*
 * XML attribute node that serialises as prefix, name, an equals sign and the double-quoted Text,
 * appended exactly as stored.
 */
using System.Text;

namespace Dralavia.Xml
{
    public class XmlAttribute : XmlNode
    {
        public XmlAttribute(XmlNode _Parent) : base(_Parent, XmlNodeType.Attribute)
        {
        }

        override public void ToXmlString(string prefix, StringBuilder sb)
        {
            sb.Append(prefix + Name + "=\"" + Text + "\"");
        }
    }
}
