using System.Text;

namespace Dralavia.Xml
{
    public class XmlAttribute : XmlNode
    {
        override public void ToXmlString(string prefix, StringBuilder sb)
        {
            // Text is written unescaped, so quotes or ampersands in the value yield invalid XML.
            sb.Append(prefix + Name + "=\"" + Text + "\"");
        }
    }
}
