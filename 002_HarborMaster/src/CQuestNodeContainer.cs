/*
 * Holds one quest's node graph and drives it. ParseXML builds the graph by adding every node first
 * and then every link. Update runs one evaluation pass: it clears the shared visited list and
 * starts at each end node, which pulls everything it depends on. Per-node state is saved into and
 * restored from the serialized quest, keyed by node ID. The Dirty flag is set by SetDirty and
 * cleared after a save.
 */
using System.Collections.Generic;
using System.Linq;
using Dralavia;
using Dralavia.Xml;
using SimpleJSON;
using UnityEngine;

using HarborMaster;

/// <summary>
/// Node container holding the node graph of a quest.
/// </summary>
public class CQuestNodeContainer : CNodeContainer, IHarborWorldNodeContainer
{
	private CQuest m_Quest;
	CQuest IHarborWorldNodeContainer.Quest
	{
		get { return m_Quest; }
	}
	
	private string m_xml;
	public string XML
	{
		get { return m_xml; }
		set { m_xml = value; }
	}
	
	private XmlDocument m_XmlDocument;
	public XmlDocument XmlDocument
	{
		get { return m_XmlDocument; }
		set { m_XmlDocument = value; }
	}

	public CQuest Quest
	{
		get { return m_Quest; }
		set { m_Quest = value; }
	}
	
	private bool m_Dirty = false;
	
	public bool Dirty
	{
		get { return m_Dirty; }
		set { m_Dirty = value; }
	}
	
	public void SetDirty ()
	{
		this.Dirty = true;
	}
	
	public void Update ()
	{
		// Starts a new pass. Nodes that no end node can reach through links are not updated at
		// all.
		CQuestNode.UpdatedList.Clear ();
		
		foreach (CNode n in m_Nodes)
		{
			CQuestEndNode endNode = n as CQuestEndNode;
			
			if (endNode != null)
			{
				endNode.OnUpdate ();
			}
		}
	}
	
	public void OnFinished ()
	{
		foreach (CNode n in m_Nodes)
		{
			CQuestNode node = n as CQuestNode;
			
			if (node != null)
			{
				node.OnFinished ();
			}
		}
	}

	public void ParseXML (string xml)
	{	
		XML = xml;
		XmlDocument = XmlHelper.LoadXml (xml);
		
		XmlNode myRootNode = XmlDocument.DocumentElement;
		
		XmlNode nodes = myRootNode.ChildNodes.GetNamedItem ("nodes");
		
		if (nodes != null)
		{
			foreach (XmlNode node in (List<XmlNode>)nodes.ChildNodes)
			{
				ParseNode (node as XmlElement);
			}
		}
		
		// Links are parsed only after all nodes, so every node from the XML is already in the
		// container when a link is created.
		XmlNode links = myRootNode.ChildNodes.GetNamedItem ("links");
		
		if (links != null)
		{
			foreach (XmlNode link in (List<XmlNode>)links.ChildNodes)
			{
				ParseLink (link as XmlElement);
			}
		}
	}
	
	public void ParseNode (XmlElement element)
	{
		CNode newNode = CreateNodeFromXML (element);
		
		AddNode (newNode);
	}
	
	public void ParseLink (XmlElement element)
	{
		CNodeLink newLink = CreateNodeLinkFromXML (element);
		
		AddLink (newLink);
	}
	
	public override void AddNode (CNode node)
	{
		CQuestNode questNode = node as CQuestNode;
		
		if (questNode != null)
		{
			// The container is set before the base add, so the node's Quest property resolves
			// through this container. Its Achievement property does too.
			questNode.ParentContainer = this;
		}
		
		base.AddNode (node);
	}
	
	public void SerializeToSaveGame (CSerializedQuest quest)
	{
		foreach (CNode n in m_Nodes)
		{
			CQuestNode node = n as CQuestNode;
			
			// Nodes that are not quest nodes have nothing to save here.
			if (node == null)
			{
				continue;
			}
			
			// Each node supplies its own serialized object. A null result means the node has no
			// state to save, so it is skipped.
			CSerializedQuestNode iSerializeableNode = node.GetISerializeable ();
			
			if (iSerializeableNode == null)
			{
				continue;
			}
			
			node.SerializeToSavegame (iSerializeableNode);
			
			// The node's ID is the key that DeSerializeFromSaveGame parses back from the JSON
			// keys.
			quest.AddSerializedNode (node.ID, iSerializeableNode);
		}
		
		// Clearing here marks the quest's state as written out, until SetDirty is called again.
		Dirty = false;
	}

	public void DeSerializeFromSaveGame (CSerializedQuest serializedQuest)
	{
		JSONNode serializedNodes = serializedQuest.GetNodes ();
		if (serializedNodes != null)
		{
			if (serializedNodes.Count > 0)
			{
				// Repeats the check directly above, so it always passes here.
				if (serializedNodes.Count > 0)
				{
					foreach (string key in serializedNodes.Keys)
					{
						// Find node in quest 
						int id = 0;
						// Keys are the node IDs as text: "12" becomes node 12. A key that is not
						// an integer aborts the whole load with an exception.
						if (int.TryParse (key, out id))
						{
							CQuestNode node = GetNode (id) as CQuestNode;
							if (node != null)
							{
								CSerializedQuestNode iSerializeableNode = node.GetISerializeable ();
								if (iSerializeableNode != null)
								{
									// The node's own empty serialized object is filled from JSON
									// first, and then the node copies its state out of it.
									iSerializeableNode.FromJSON (serializedNodes[key], true);
									node.DeSerializeFromSaveGame (iSerializeableNode);
								}
								else
								{
									// A node with saved data but no serializer only logs an error,
									// and the remaining keys are still restored.
									CDralaviaDebug.LogError ("Node with id '" + id + "' of type '" + node.GetType ().Name + "' has no ISerializeable but serialized data in quest " + serializedQuest.uid);
								}
							}
							else
							{
								CDralaviaDebug.LogError ("There is no node with id '" + id + "' in quest " + serializedQuest.uid);
							}
						}
						else
						{
							throw new GameConfigException ("Could not parse integer from key: '" + key + "'");
						}
					}						
				}
				return;
			}
		}
		
		// Reached when the serialized nodes are null or empty. Without saved node state, loading
		// fails.
		throw new GameConfigException ("There are no serialized nodes for quest with id '" + serializedQuest.uniqueId + "'!");
	}
	
	public bool IsDirty
	{
		get
		{
			return Dirty;
		}
	}
	
	public CAchievement Achievement {
		get {
			return null;
		}
	}
	
	public bool IsAchievementContainer {
		get {
			return false;
		}
	}
	
	public void NotifyNodeNeedsUpdate (CQuestNode node)
	{
		// Only logs. Quest graphs are driven by Update passes, not by updates requested for single
		// nodes.
		CDralaviaDebug.LogWarning ("Quest Node Container received requested Update for a Node '" + node.Name + "', but this should only occur when being used in an Achievement Environment.");
	}
	
	public CNodeContainer NodeContainer
	{
		get
		{
			return this;
		}
	}
}
