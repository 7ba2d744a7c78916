using System.Collections.Generic;
using Dralavia.Xml;

/// <summary>
	/// Contact for use with the Node class. Defines input or outputs on nodes.
	/// Like all other derived node content classes \ref node_content classes can
	/// define their own input and output connector classes.
	/// 
	/// Usually a new node system inherits a new node content \sa CNodeContent class which
	/// creates a set of convenience properties to alter this node and calls the Contact.Initialize()
	/// function for the correct type of connectors. To learn more how to define input or output connectors of
	/// you own look at the derived connector classes for already defined examples!
	/// </summary>
	public class CNodeContact
	{
		/// <summary>
		/// Available input or output contacts.
		/// </summary>
		public enum ContactTypeEnum
		{
			Input,
			Output
		};

		/// <summary>
		/// User defined name for this connector
		/// </summary>
		private string m_Name;
		/// <summary>
		/// Parent to whom this contact belongs.
		/// </summary>
		private CNode  m_Parent;
		/// <summary>
		/// Element based on which this contact was deserialized. Empty if it was not.
		/// </summary>
		private XmlElement m_Element;
		/// <summary>
		/// All connections to other nodes this output has.
		/// </summary>
		private List<CNodeLink> m_Connections;
		/// <summary>
		/// Type of this connector. Either input or output.
		/// </summary>
		private ContactTypeEnum m_ContactType;
		
		/// <summary>
		/// Initialize the internal connection list
		/// </summary>
		public CNodeContact()
		{
			// The link list always exists after construction. The Connections setter can still
			// replace it, including with null, which would break IsValidLink.
			Connections = new List<CNodeLink>();
		}

		/// <summary>
		/// User defined name
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		/// <summary>
		/// User defined parent object
		/// </summary>
		public CNode Parent
		{
			get
			{
				return m_Parent;
			}
		}

		/// <summary>
		/// Sets the parent to which this contact belongs
		/// </summary>
		/// <param name="parent">Parent node</param>
		private void SetParent(CNode parent)
		{
			m_Parent = parent;
		}

		/// <summary>
		/// Returns the element from which this input/output was deserialized. Empty if it wasnt!
		/// </summary>
		public XmlElement Element
		{
			get
			{
				return m_Element;
			}
		}

		/// <summary>
		/// Sets the element from which this input/output was deserialized
		/// </summary>
		/// <param name="element"> Element which can be empty if this contact wasn't deserialized</param>
		private void SetElement(XmlElement element)
		{
			m_Element = element;
		}

		/// <summary>
		/// Initialize this connection
		/// </summary>
		/// <param name="parent">Current parent of this output</param>
		public void Initialize(CNode parent, ContactTypeEnum type)
		{
			SetContactType(type);
			SetParent(parent);
		}

		/// <summary>
		/// Returns all connected nodes
		/// </summary>
		public List<CNodeLink> Connections
		{
			get
			{
				return m_Connections;
			}
			set
			{
				m_Connections = value;
			}
		}

		/// <summary>
		/// Type of this connector to which it connects to another
		/// </summary>
		public ContactTypeEnum ContactType
		{
			get
			{
				return m_ContactType;
			}
		}

		/// <summary>
		/// Type of this connector to which it connects to another
		/// </summary>
		/// <param name="type">Available NodeLink types</param>
		private void SetContactType(ContactTypeEnum type)
		{
			m_ContactType = type;
		}

		/// <summary>
		/// True if this contact accepts more than one link. False if this connect can only have one link at a time.
		/// Normal input connectors for example only accept one link, while most output connectors accept an unlimited
		/// number of links.
		/// </summary>
		public virtual bool AllowsMultipleLinks
		{
			get
			{
				// Only outputs accept several links by default. Derived contacts can override
				// this.
				return ContactType == ContactTypeEnum.Output;
			}
		}

		/// <summary>
		/// Updates this input/output
		/// </summary>
		public virtual void Update()
		{
		}

		/// <summary>
		/// Serializes this connector
		/// </summary>
		/// <param name="myNode">Node to use as the parent of this nodes serialized data</param>
		public virtual void Serialize(XmlNode myNode)
		{
			// Special attributes
			SetElement(myNode as XmlElement);
			XmlNode iNode = new XmlAttribute(myNode);
			iNode.Name = "name";
			iNode.InnerText = Name;
			myNode.AddAttribute(iNode);
		}
		
		/// <summary>
		/// DeSerializes this connector
		/// </summary>
		/// <param name="myNode">Parent node that contains the information for this node</param>
		public virtual void DeSerialize(XmlNode myNode)
		{
			// A node that is not an XmlElement stores null here.
			SetElement(myNode as XmlElement);
			string sName;
			if (!XmlHelper.ParseString(myNode, "name", out sName))
				return;
			Name = sName;
		}

		/// <summary>
		/// Checks if the given link can be associated with this contact
		/// </summary>
		/// <param name="link">Link to check</param>
		/// <returns>True if its valid otherwise false</returns>
		public virtual bool IsValidLink(CNodeLink link)
		{
			// The check reads only the link's start and end contacts, not this contact. It does
			// not check the direction of the link or whether the link is already in a Connections
			// list.
			if (link.EndContact == null || link.StartContact == null)
				return false;
			// An end that takes a single link is only valid while it has no connections. For
			// example, an input with 1 link rejects any second link.
			if (!link.EndContact.AllowsMultipleLinks)
				return link.EndContact.Connections.Count == 0;
			// The start must either accept multiple links or still be unconnected.
			return link.StartContact.AllowsMultipleLinks || link.StartContact.Connections.Count == 0;
		}
}
