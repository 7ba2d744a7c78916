namespace Dralavia.Xml
{
    /// <summary>
    /// Kind of a node. Text is kept on its element (XmlNode.Text), so there are no text nodes.
    /// </summary>
    public enum XmlNodeType
    {
        None,
        Element,
        Attribute
    }
}
