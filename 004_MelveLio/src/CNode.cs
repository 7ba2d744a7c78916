using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dralavia.Xml;


/// <summary>
/// Base node with an id, a name and ordered lists of input and output contacts. Contacts are kept
/// in insertion order, and serialization writes them in that order.
/// </summary>
public class CNode
{
	private int m_ID;
	private string m_Name;
	protected List<CNodeContact> m_Inputs = new List<CNodeContact>();
	protected List<CNodeContact> m_Outputs = new List<CNodeContact>();


	/// <summary>
	/// Unique Id for this node within the current system
	/// </summary>
	public int ID
	{
		get
		{
			return m_ID;
		}
		set
		{
			m_ID = value;
		}
	}

	/// <summary>
	/// Name of this node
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
	/// Initialize a new node that is not within a node container.
	/// Derived classes should override this function to add default input/output contacts!
	/// </summary>
	/// <param name="id">Unique id within the current system. Used to identify this node within the complete system</param>
	/// <param name="name">User assigned name for this node</param>
	public virtual void Initialize(int id, string name)
	{
		ID = id;
		Name = name;
	}

	/// <summary>
	/// Returns all input nodes
	/// </summary>
	public ReadOnlyCollection<CNodeContact> InputNodes
	{
		get
		{
			return m_Inputs.AsReadOnly();
		}
	}

	/// <summary>
	/// Gets a list of all output nodes
	/// </summary>
	public ReadOnlyCollection<CNodeContact> OutputNodes
	{
		get
		{
			return m_Outputs.AsReadOnly();
		}
	}

	/// <summary>
	/// Gets the output contact with the given name
	/// </summary>
	/// <param name="name">Name of the output node to search for</param>
	/// <returns>The output node or null if not found</returns>
	public CNodeContact GetOutput(string name)
	{
		// Linear search that returns the first match. Names are not checked for uniqueness on add,
		// so a later duplicate name is never found here.
		foreach (CNodeContact iOContact in m_Outputs)
		{
			if (iOContact.Name == name)
				return iOContact;
		}
		return null;
	}

	/// <summary>
	/// Gets the input contact with the given name
	/// </summary>
	/// <param name="name">Name of the input node to search for</param>
	/// <returns>The input node or null if not found</returns>
	public CNodeContact GetInput(string name)
	{
		foreach (CNodeContact iOContact in m_Inputs)
		{
			if (iOContact.Name == name)
				return iOContact;
		}
		return null;
	}

	/// <summary>
	/// Adds a new input node to this node. When called from external classes use the
	/// AddContact() function of the CNodeSystem class instead to allow node systems to
	/// override this behavior.
	/// </summary>
	/// <param name="input">Input node to add</param>
	/// <returns>True if the input could be added successfully</returns>
	public virtual bool AddInput(CNodeContact input)
	{
		// No duplicate, null or type check here. The same contact can be added twice, and the
		// caller must have set its ContactType and Parent.
		m_Inputs.Add(input);
		return true;
	}

	/// <summary>
	/// Adds a new contact to this node (either input or output). When called from external classes use the
	/// AddContact() function of the CNodeSystem class instead to allow node systems to
	/// override this behavior.
	/// </summary>
	/// <param name="contact">Contact to add</param>
	/// <returns>True if the contact could be added successfully</returns>
	public virtual bool AddContact(CNodeContact contact)
	{
		// Any type other than Input, including an unset value, is treated as an output.
		switch (contact.ContactType)
		{
			case (CNodeContact.ContactTypeEnum.Input):
				return AddInput(contact);
			default:
				return AddOutput(contact);
		}
	}

	/// <summary>
	/// Adds a new output node to this node. When called from external classes use the
	/// AddContact() function of the CNodeSystem class instead to allow node systems to
	/// override this behavior.
	/// </summary>
	/// <param name="output">Output node to add</param>
	/// <returns>True if the output node could be added successfully</returns>
	public virtual bool AddOutput(CNodeContact output)
	{
		m_Outputs.Add(output);
		return true;
	}

	/// <summary>
	/// Updates this node within the node system one.
	/// </summary>
	public virtual void Update()
	{
	}

	/// <summary>
	/// Removes the given input or output contact
	/// </summary>
	/// <param name="input">Contact to remove</param>
	/// <returns>True if the contact could be removed</returns>
	public virtual bool RemoveContact(CNodeContact input)
	{
		// Removal picks the list by the contact's current ContactType. If the type was changed
		// after adding, the contact is searched for in the wrong list and false is returned.
		switch (input.ContactType)
		{
			case CNodeContact.ContactTypeEnum.Input:
				return m_Inputs.Remove(input);
			default:
				return m_Outputs.Remove(input);
		}
	}
	
	/// <summary>
	/// Serializes this node
	/// </summary>
	/// <param name="myNode">Node to use as the parent of this nodes serialized data</param>
	/// <param name="serializedContacts">Dictionary containing all serialized contacts in relation to its serialized xml element</param>
	/// <param name="useReflection">True if reflection based deserialization should be used.</param>
	public virtual void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		XmlElement iNodeElement;
		
		// The id and name are written as attributes of the node itself. DeSerialize reads them
		// back by these same names.
		XmlNode iNode = new XmlAttribute(myNode);
		iNode.Name = "id";
		XmlNode iID = iNode;
		int sID = ID;
		iID.InnerText = sID.ToString();
		myNode.AddAttribute(iNode);
		iNode = new XmlAttribute(myNode);
		iNode.Name = "name";
		iNode.InnerText = Name;
		myNode.AddAttribute(iNode);
		
		// Serialize all input connectors and their connections
		foreach (CNodeContact iContact in InputNodes)
		{
			iNodeElement = new XmlElement(myNode);
			iNodeElement.Name = "input";
			// With reflection the contact's assembly-qualified type name is stored. Otherwise only
			// a registered factory name can be stored, so a contact class without
			// ContactFactoryAttribute is written with neither and only an error is logged.
			if (useReflection)
			{
				iNode = new XmlAttribute(iNodeElement);
				iNode.Name = "type";
				iNode.InnerText = iContact.GetType().AssemblyQualifiedName;
				iNodeElement.AddAttribute(iNode);
			}
			else
			{
				object[] attribs = iContact.GetType().GetCustomAttributes(typeof(ContactFactoryAttribute), false);
				if (attribs != null && attribs.Length > 0)
				{
					ContactFactoryAttribute attrib = attribs[0] as ContactFactoryAttribute;
					XmlHelper.AddAttribute(iNodeElement, "factoryType", attrib.FactoryName);
					
				}
				else
				{
					CDralaviaDebug.LogError("A input contact of type " + iContact.GetType().Name + " was serialized without reflection but did not provide a factoryType!");
				}
			}
			
			// The contact writes its own attributes into the element before the element is
			// attached to the parent.
			iContact.Serialize(iNodeElement);
			myNode.AddChild(iNodeElement);
			// Dictionary.Add throws if the same contact is serialized twice, for example when it
			// was added to the node twice or the dictionary is reused across calls.
			serializedContacts.Add(iContact, iNodeElement);
		}

		// Serialize all output connectors and their connections
		foreach (CNodeContact iContact in OutputNodes)
		{
			iNodeElement = new XmlElement(myNode);
			iNodeElement.Name = "output";
			if (useReflection)
			{
				iNode = new XmlAttribute(iNodeElement);
				iNode.Name = "type";
				iNode.InnerText = iContact.GetType().AssemblyQualifiedName;
				iNodeElement.AddAttribute(iNode);
			}
			else
			{
				object[] attribs = iContact.GetType().GetCustomAttributes(typeof(ContactFactoryAttribute), false);
				if (attribs != null && attribs.Length > 0)
				{
					ContactFactoryAttribute attrib = attribs[0] as ContactFactoryAttribute;
					XmlHelper.AddAttribute(iNodeElement, "factoryType", attrib.FactoryName);
					
				}
				else
				{
					CDralaviaDebug.LogError("A output contact of type " + iContact.GetType().Name + " was serialized without reflection but did not provide a factoryType!");
				}
			}
			
			iContact.Serialize(iNodeElement);
			myNode.AddChild(iNodeElement);
			serializedContacts.Add(iContact, iNodeElement);
		}
	}

	/// <summary>
	/// DeSerializes this node
	/// </summary>
	/// <param name="myNode">Parent node that contains the information for this node</param>
	public virtual void DeSerialize(XmlNode myNode)
	{
		int iID;
		// If the id is missing or invalid, the method returns before the name is read, so both
		// keep their previous values.
		if (!XmlHelper.ParseInt(myNode, "id", out iID))
			return;
		ID = iID;
		
		string sName;
		if (!XmlHelper.ParseString(myNode, "name", out sName))
			return;
		Name = sName;
		
	}
}
