/*
 * Attribute list whose name lookup throws IndexOutOfRangeException, naming the missing attribute,
 * instead of returning null; its Append accepts only XmlAttribute.
 */
namespace Dralavia.Xml
{
    public class XmlAttributeCollection : XmlNodeList
    {
        new public XmlNode this[string _AttributeName]
        {
            get
            {
                XmlNode item = GetNamedItem(_AttributeName);
                if (item != null) { return item; }
                else throw (new System.IndexOutOfRangeException(this.ToString() + " does not contain attribute: \n" + _AttributeName + "\""));
            }
        }

        new public void Append(XmlAttribute attr)
        {
            base.Append(attr);
        }
    }
}
