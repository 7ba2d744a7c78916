using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dralavia.Xml;

/// <summary>
/// Container Class for our Nodesystem.
/// A Container contains exactly one root node, however can reference multiple child nodes.
/// For two nodes to be linked together, you also need to connect the contacts of those
/// nodes together with a link.
/// </summary>
public class CNodeContainer
{
    protected List<CNode> m_Nodes = new List<CNode>();
    protected List<CNodeLink> m_Links = new List<CNodeLink>();

    /// <summary>
    /// Constructor.
    /// </summary>
    public CNodeContainer()
    {
    }


    /// <summary>
    /// A read only collection for outside access of the nodes in the container.
    /// </summary>
    public ReadOnlyCollection<CNode> Nodes
    {
        get
        {
            // AsReadOnly wraps the live list, so callers see later adds and removes but cannot
            // change the list through it.
            return m_Nodes.AsReadOnly();
        }
    }


    /// <summary>
    /// A read only collection for outside access of the links in the container.
    /// </summary>
    public ReadOnlyCollection<CNodeLink> Links
    {
        get
        {
            return m_Links.AsReadOnly();
        }
    }


    /// <summary>
    /// Gets if the factory should use Reflection for the node creation.
    /// If this property returns false, the NodeFactory will use the Factory Attribute informations.
    /// </summary>
    public virtual bool UseReflection
    {
        // Base containers always save by assembly-qualified type name; override to return false to
        // save and load by factory name instead, which needs every node and link type to carry a
        // factory attribute.
        get { return true; }
    }


    /// <summary>
    /// Creates a node from a xml structure.
    /// </summary>
    /// <param name="xmlNode">The subnode which presents one node in a saved file</param>
    /// <returns>A node instance</returns>
    public CNode CreateNodeFromXML(XmlNode xmlNode)
    {
        // Factory lookup comes first and reflection is the fallback, so a file holding both a
        // factoryType and a type attribute still loads when the factory name is unknown.
        CNode node = null;
        string factoryName = "";
        if (Dralavia.Xml.XmlHelper.ParseString(xmlNode, "factoryType", out factoryName, true))
        {
            try
            {
                // An unregistered name makes the factory pass a null Type to
                // Activator.CreateInstance, which throws; the catch below turns that into a logged
                // fallback to the "type" attribute.
                node = CNodeFactory.CreateNode<CNode>(factoryName);
            }
            catch(Exception)
            {
                string strErrorFactory = "Node specified a factoryType '" + factoryName + "', which is not registered with the factory! Falling back to reflection generation!";
                CDralaviaDebug.LogError(strErrorFactory);
            }
        }
        if (node == null)
        {
            string typeName;
            // With no usable factory name and no "type" attribute the node cannot be built, so the
            // whole entry is skipped and no error is logged.
            if (!Dralavia.Xml.XmlHelper.ParseString(xmlNode, "type", out typeName)) return null;

            Type t = Type.GetType(typeName);
            if (t == null)
            {
                CDralaviaDebug.LogError("Error parsing node: " + typeName + " is not a valid Type");
                return null;
            }
            // The "as" cast yields null for a type that is not a CNode, which the next check
            // reports.
            node = System.Activator.CreateInstance(t) as CNode;
        }

        if (node == null)
        {
            CDralaviaDebug.LogError("Could not create instance");
            return null;
        }

        // The node's own data is read before its contacts, so contacts are attached to an already
        // deserialized node.
        node.DeSerialize(xmlNode);

        // Only "input" and "output" children become contacts; any other child element is ignored
        // here.
        foreach (XmlNode child in xmlNode.ChildNodes)
        {
            if (child.Name == "input")
            {
                CNodeContact inputContact = null;
                string factoryType;
                if (Dralavia.Xml.XmlHelper.ParseString(child, "factoryType", out factoryType, true))
                {
                    try
                    {
                        inputContact = CNodeFactory.CreateContact<CNodeContact>(factoryType);
                    }
                    catch(Exception ex)
                    {
                        CDralaviaDebug.LogError("input contact specified a factoryType '" + factoryType + "', which is not registered with the factory! Falling back to reflection generation!\nException:" + ex.ToString());
                    }
                }

                if (inputContact == null)
                {
                    inputContact = CreateFromString<CNodeContact>(child, "type");
                }

                // A contact that cannot be created by either route is dropped quietly, and links
                // naming it will later find no contact.
                if (inputContact != null)
                {
                    // Initialize must run before DeSerialize so the contact knows its parent and
                    // direction while it reads its own data.
                    inputContact.Initialize(node, CNodeContact.ContactTypeEnum.Input);
                    inputContact.DeSerialize(child);
                    node.AddInput(inputContact);
                }
            }
            else if (child.Name == "output")
            {
                CNodeContact outputContact = null;
                string factoryType;
                if (Dralavia.Xml.XmlHelper.ParseString(child, "factoryType", out factoryType, true))
                {
                    try
                    {
                        outputContact = CNodeFactory.CreateContact<CNodeContact>(factoryType);
                    }
                    catch(Exception ex)
                    {
                        CDralaviaDebug.LogError("output contact specified a factoryType '" + factoryType + "', which is not registered with the factory! Falling back to reflection generation!\nException:" + ex.ToString());
                    }
                }
                if (outputContact == null)
                {
                    outputContact = CreateFromString<CNodeContact>(child, "type");
                }
                if (outputContact != null)
                {
                    outputContact.Initialize(node, CNodeContact.ContactTypeEnum.Output);
                    outputContact.DeSerialize(child);
                    node.AddOutput(outputContact);
                }
            }
        }
        // Re-initializing with the loaded ID and Name runs once all contacts exist, so setup done
        // there sees the complete contact lists.
        node.Initialize(node.ID, node.Name);
        return node;
    }


    /// <summary>
    /// Writes the node into the given xml structure.
    /// </summary>
    /// <param name="parent">The xmlnode where this node should be child of</param>
    /// <returns>A XmlElement with serialized node</returns>
    public XmlElement SerializeNode(XmlElement parent, CNode node, Dictionary<CNodeContact, XmlElement> serializedContacts)
    {
        XmlElement myElement = new XmlElement(parent);
        myElement.Name = "node";


        // The node serializes its body first; the type or factoryType attribute is added
        // afterwards on the same element.
        node.Serialize(myElement, serializedContacts, UseReflection);

        if (UseReflection)
        {
            XmlAttribute typeAttr = new XmlAttribute(myElement);
            typeAttr.Name = "type";

            typeAttr.InnerText = node.GetType().AssemblyQualifiedName;
            myElement.AddAttribute(typeAttr);
        }
        else
        {
            // Without reflection the attribute is read with inherit set to false, so a subclass
            // must carry its own NodeFactoryAttribute; one inherited from a base class is not
            // found here.
            object[] factoryAttribute = node.GetType().GetCustomAttributes(typeof(NodeFactoryAttribute), false);
            if (factoryAttribute != null && factoryAttribute.Length > 0)
            {
                NodeFactoryAttribute att = factoryAttribute[0] as NodeFactoryAttribute;
                Dralavia.Xml.XmlHelper.AddAttribute(myElement, "factoryType", att.FactoryName);
            }
            else
            {
                string error = "A node of type " + node.GetType().Name + " was serialized without reflection but did not provide a factoryType!";
                CDralaviaDebug.LogError(error);
            }
        }

        // A null parent is allowed here and the element is only returned; SerializeLink has no
        // such check.
        if (parent != null)
        {
            parent.AddChild(myElement);
        }

        return myElement;
    }

    /// <summary>
    /// Writes the link into the given xml structure.
    /// </summary>
    /// <param name="parent">The xmlnode where this link should be child of</param>
    /// <returns>A XmlElement with serialized link</returns>
    public XmlElement SerializeLink(XmlElement parent, CNodeLink link)
    {
        XmlElement myElement = new XmlElement(parent);
        myElement.Name = "link";

        link.Serialize(myElement);

        if (UseReflection)
        {
            XmlAttribute typeAttr = new XmlAttribute(myElement);
            typeAttr.Name = "type";
            typeAttr.InnerText = link.GetType().AssemblyQualifiedName;
            myElement.AddAttribute(typeAttr);
        }
        else
        {
            object[] factoryAttribute = link.GetType().GetCustomAttributes(typeof(LinkFactoryAttribute), false);
            if (factoryAttribute != null && factoryAttribute.Length > 0)
            {
                LinkFactoryAttribute att = factoryAttribute[0] as LinkFactoryAttribute;
                XmlHelper.AddAttribute(myElement, "factoryType", att.FactoryName);
            }
            else
            {
                string error = "Link of type '" + link.GetType().Name + "' was serialized without reflection but did not provide a factory Info!";
                CDralaviaDebug.LogError(error);
            }
        }

        parent.AddChild(myElement);
        return myElement;
    }



    /// <summary>
    /// Helper function to create an object from a string retrieved from a node.
    /// </summary>
    /// <typeparam name="T">Class we want to create.</typeparam>
    /// <param name="xmlNode">The xml node.</param>
    /// <param name="attributeName">The name of the attribute name to look up in the current node.</param>
    /// <returns></returns>
    public T CreateFromString<T>(XmlNode xmlNode, string attributeName) where T : class
    {
        string typeName;
        if (!Dralavia.Xml.XmlHelper.ParseString(xmlNode, attributeName, out typeName)) return null;

        Type t = Type.GetType(typeName);
        if (t == null)
        {
            CDralaviaDebug.LogError("Error parsing node: " + typeName + " is not a valid Type");
            return null;
        }

        return System.Activator.CreateInstance(t) as T;
    }


    /// <summary>
    /// Helper function to create a link object with a certain factory name.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="factoryName"></param>
    /// <returns></returns>
    public T CreateLinkFromFactoryName<T>(string factoryName) where T : CNodeLink
    {
        return CNodeFactory.CreateLink<T>(factoryName);
    }


    /// <summary>
    /// Creates a link from a xml structure.
    /// </summary>
    /// <param name="xmlNode">The link node which holds the the values.</param>
    /// <returns>The link instance.</returns>
    public CNodeLink CreateNodeLinkFromXML(XmlNode xmlNode)
    {
        CNodeLink link = null;

        // Links read the factoryType only when this container does not use reflection, unlike
        // nodes, which try it whenever the attribute is present.
        if (!this.UseReflection)
        {
            string factoryType;
            if (Dralavia.Xml.XmlHelper.ParseString(xmlNode, "factoryType", out factoryType))
            {
                // An unknown factory name makes the factory call throw instead of returning null;
                // the catch turns that into the logged fallback below.
                try
                {
                    link = CreateLinkFromFactoryName<CNodeLink>(factoryType);
                }
                catch (Exception)
                {
                    link = null;
                }
            }

            if (link == null)
            {
                string strError = "Failed to create link from factoryType!";
                CDralaviaDebug.LogError(strError);
            }
        }

        if (link == null)
        {
            link = CreateFromString<CNodeLink>(xmlNode, "type");
        }

        // A link that cannot be created by either route is skipped, and the caller receives null.
        if (link == null) return null;


        int startID;
        if (!Dralavia.Xml.XmlHelper.ParseInt(xmlNode, "fromNodeID", out startID)) return null;

        int endID;
        if (!Dralavia.Xml.XmlHelper.ParseInt(xmlNode, "toNodeID", out endID)) return null;

        string outputName;
        if (!Dralavia.Xml.XmlHelper.ParseString(xmlNode, "outputName", out outputName)) return null;

        string inputName;
        if (!Dralavia.Xml.XmlHelper.ParseString(xmlNode, "inputName", out inputName)) return null;

        
        // Links must be loaded after every node is added, because the endpoints are looked up by
        // ID in this container.
        CNode startNode = GetNode(startID);
        CNode endNode = GetNode(endID);
        if (startNode == null || endNode == null) return null;

        CNodeContact outputContact = startNode.GetOutput(outputName);
        CNodeContact inputContact = endNode.GetInput(inputName);

        // The link only stores its contacts here; it joins the contacts' Connections lists once
        // AddLink accepts it.
        link.Initialize(outputContact, inputContact);

        return link;
    }


    /// <summary>
    /// Adds a link to the container.
    /// </summary>
    /// <param name="link">The link.</param>
    /// <returns></returns>
    public bool AddLink(CNodeLink link)
    {
        // Contains compares by reference, so a second link object with the same endpoints is not
        // treated as a duplicate.
        if (link != null &&
            !m_Links.Contains(link) &&
            IsValidLink(link))
        {
            // Both contacts and the container list are updated together; RemoveLink undoes all
            // three.
            link.StartContact.Connections.Add(link);
            link.EndContact.Connections.Add(link);
            m_Links.Add(link);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Adds a node to to the container.
    /// </summary>
    /// <param name="node">The node.</param>
    public virtual void AddNode(CNode node)
    {
        // A node entry that could not be created is left out.
        if (node == null) return;
        m_Nodes.Add(node);
    }


    /// <summary>
    /// Removes a node from the container and removes all connections from that node.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns></returns>
    public virtual bool RemoveNode(CNode node)
    {
        CNodeLink link;
        List<CNodeLink> linksToRemove = new List<CNodeLink>();
        // Matching links are collected first and removed afterwards, because RemoveLink changes
        // m_Links and removing inside this loop would break the enumeration.
        foreach (CNodeLink l in m_Links)
        {
            link = l;
            if (link.StartNode == node ||
                link.EndNode == node)
            {
                linksToRemove.Add(link);
            }
        }
        foreach (CNodeLink l in linksToRemove)
        {
            RemoveLink(l);
        }

        // Returns false when the node was not in the container, even though its links have already
        // been removed.
        return m_Nodes.Remove(node);
    }

    /// <summary>
    /// Removes a link from the container.
    /// </summary>
    /// <param name="link">The link.</param>
    /// <returns></returns>
    public virtual bool RemoveLink(CNodeLink link)
    {
        link.StartContact.Connections.Remove(link);
        link.EndContact.Connections.Remove(link);
        return m_Links.Remove(link);
    }


    /// <summary>
    /// Gets a node by its name. Returns null if the node could not be found.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public CNode GetNode(string name)
    {
        CNode node;
        foreach (CNode n in m_Nodes)
        {
            node = n;
            if (node.Name == name)
            {
                return node;
            }
        }
        return null;
    }


    /// <summary>
    /// Gets the node of the specified type, or null if no node of the specified
    /// type could be found.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetNode<T>() where T : CNode
    {
        CNode node;
        foreach (CNode n in m_Nodes)
        {
            node = n;
            // Returns the first node in insertion order that is a T or derives from it.
            if (node as T != null)
            {
                return node as T;
            }
        }
        return null;
    }


    /// <summary>
    /// Gets all nodes of the specified type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<T> GetNodes<T>() where T : CNode
    {
        CNode node;
        List<T> nodes = new List<T>();
        foreach (CNode n in m_Nodes)
        {
            node = n;
            if (node as T != null)
            {
                nodes.Add(node as T);
            }
        }
        return nodes;
    }


    /// <summary>
    /// Gets a node by its id. Returns null if the node could not be found.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public CNode GetNode(int name)
    {
        CNode node;
        foreach (CNode n in m_Nodes)
        {
            node = n;
            if (node.ID == name)
            {
                return node;
            }
        }
        return null;
    }


    /// <summary>
    /// Gets a link from start- and endnode id and the contact names. Retruns null if the link could not be found.
    /// </summary>
    /// <param name="startID"></param>
    /// <param name="outputContactName"></param>
    /// <param name="endID"></param>
    /// <param name="inputContactName"></param>
    /// <returns></returns>
    public CNodeLink GetLink(int startID, string outputContactName, int endID, string inputContactName)
    {
        CNodeLink link;
        foreach (CNodeLink l in m_Links)
        {
            link = l;
            // The start ID is compared first, so the remaining checks run only for links that
            // leave that node.
            if (link.StartNode.ID == startID)
            {
                if (link.StartContact.Name == outputContactName &&
                    link.EndNode.ID == endID &&
                    link.EndContact.Name == inputContactName)
                {
                    return link;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Gets the next free ID that no other node in the container uses.
    /// This can be used to set the "ID" property of the new node.
    /// </summary>
    /// <returns></returns>
    public int GetNextFreeID()
    {
        CNode node;
        // Starting at 0 means an empty container hands out 1, and IDs of zero or below never lower
        // the result. Example: IDs 3, 7 and 5 give 8. Gaps left by removed nodes are not reused.
        int maxID = 0;
        foreach (CNode n in m_Nodes)
        {
            node = n;
            if (node.ID > maxID)
                maxID = node.ID;
        }

        ++maxID;

        return maxID;
    }


    //helper function
    private bool IsUniqueID(int id)
    {
        CNode node;
        foreach (CNode n in m_Nodes)
        {
            node = n;
            if (node.ID == id)
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Virtual function to check whether a link is allowed or not.
    /// Use this function to block amount of connections or certain constraints.
    /// Use the UserData of the contacts to store additional data.Whatever you 
    /// like to store is your own problem, as we only provide the object c Pointer.
    /// </summary>
    /// <param name="link">The link which is about to be added.</param>
    /// <returns>True if the link is okay and should be added, false otherwise.</returns>
    public virtual bool IsValidLink(CNodeLink link)
    {
        // A link must be accepted by both of its contacts; subclasses can override this to add
        // rules for the whole container.
        if (!link.StartContact.IsValidLink(link) ||
            !link.EndContact.IsValidLink(link))
        {
            return false;
        }
        return true;
    }
}
