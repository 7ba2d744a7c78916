using UnityEngine;

using Dralavia.Xml;

/// <summary>
/// Base Class for Linking two Nodes together via its contacts.
/// </summary>
[LinkFactoryAttribute("NodeLink")]
public class CNodeLink
{
    #region Public Members
    /// <summary>
    /// The node that the output of this link is connected to.
    /// </summary>
    public CNode StartNode
    {
        // Derived from the contact, so reading it before Initialize sets the contacts throws a
        // null reference.
        get { return StartContact.Parent; }
    }


    /// <summary>
    /// The node that the input of the link is connected to.
    /// </summary>
    public CNode EndNode
    {
        get { return EndContact.Parent; }
    }

    /// <summary>
    /// Wired by Initialize; the container adds the link to this contact's Connections only after
    /// validation.
    /// </summary>
    private CNodeContact m_EndContact;

    /// <summary>
    /// The contact of the input of the link.
    /// </summary>
    public CNodeContact EndContact
    {
        get { return m_EndContact; }
        set { m_EndContact = value; }
    }

    private CNodeContact m_StartContact;     //the contact of the output of the link.

    /// <summary>
    /// The contact of the output of the link.
    /// </summary>
    public CNodeContact StartContact
    {
        get { return m_StartContact; }
        set { m_StartContact = value; }
    } 
    #endregion


    /// <summary>
    /// Initializes the link with its start and end contacts.
    /// </summary>
    /// <param name="startContact">The contact of the output.</param>
    /// <param name="endContact">The contact of the input.</param>
    public void Initialize(CNodeContact startContact, CNodeContact endContact)
    {
        this.StartContact = startContact;
        this.EndContact = endContact;
    }


    /// <summary>
    /// Virtual function to serialze all information of the link in the given xml structure.
    /// </summary>
    /// <param name="myElement"></param>
    public virtual void Serialize(XmlElement myElement)
    {
        XmlAttribute startNodeAttr = new XmlAttribute(myElement);
        startNodeAttr.Name = "fromNodeID";
        // Links are stored by node ID and contact name, so loading needs unique IDs and unique
        // contact names within each node.
        startNodeAttr.InnerText = StartNode.ID.ToString();
        myElement.AddAttribute(startNodeAttr);

        XmlAttribute endNodeAttr = new XmlAttribute(myElement);
        endNodeAttr.Name = "toNodeID";
        endNodeAttr.InnerText = EndNode.ID.ToString();
        myElement.AddAttribute(endNodeAttr);

        XmlAttribute outputAttr = new XmlAttribute(myElement);
        outputAttr.Name = "outputName";
        outputAttr.InnerText = StartContact.Name;
        myElement.AddAttribute(outputAttr);

        XmlAttribute inputAttr = new XmlAttribute(myElement);
        inputAttr.Name = "inputName";
        inputAttr.InnerText = EndContact.Name.ToString();
        myElement.AddAttribute(inputAttr);
    }
}
