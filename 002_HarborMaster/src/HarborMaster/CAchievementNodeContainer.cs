/*
 * Holds the node graph of one achievement, built from XML, and carries its save state. ParseXML
 * adds every node under "nodes" before any link under "links", and AddNode gives quest nodes a
 * back-reference to this container. Nodes queued through NotifyNodeNeedsUpdate are run one per
 * Update call. SerializeToSaveGame and DeSerializeFromSaveGame move per-node state to and from a
 * CSerializedAchievement, keyed by node ID, and the dirty flag marks unsaved changes.
 */
namespace HarborMaster
{
	using Dralavia.Xml;
	using System.Collections.Generic;
	using UnityEngine;
	using SimpleJSON;
	using System;
	using Type = System.Type;

	public class CAchievementNodeContainer : CNodeContainer, IHarborWorldNodeContainer
	{
		CAchievement m_Achievement;
		UnityEngine.TextAsset m_XmlData;
		XmlDocument m_XmlDocument;
		bool m_Dirty;

		public UnityEngine.TextAsset XML
		{
			get { return m_XmlData; }
			set { m_XmlData = value; }
		}

		public XmlDocument XmlDocument
		{
			get { return m_XmlDocument; }
			set { m_XmlDocument = value; }
		}

		public bool Dirty
		{
			get { return m_Dirty; }
			set { m_Dirty = value; }
		}

		public override bool UseReflection
		{
			get
			{
				return false;
			}
		}

		public void SetDirty()
		{
			Dirty = true;
		}

		/// <summary>
		/// First in, first out; nothing stops the same node from being queued more than once.
		/// </summary>
		Queue<CQuestNode> m_UpdateQueue = new Queue<CQuestNode>();

		public void Update()
		{
			// Only one node is updated per call, so a backlog drains over several calls, and the
			// shared updated list is cleared before each one.
			if (m_UpdateQueue.Count > 0)
			{
				CQuestNode.UpdatedList.Clear();

				CQuestNode node = m_UpdateQueue.Dequeue();
				node.OnUpdate();
			}
		}


		public void ParseXML(string xml)
		{

			// XML holds the asset from the file loader, while the document itself comes from
			// XmlHelper.LoadXml given the same string.
			XML = CDralaviaFileLoader.GetInstance().LoadFile<UnityEngine.TextAsset>(CDralaviaFileLoader.LoadMode.Resources, xml, typeof(UnityEngine.TextAsset));

			XmlDocument = global::Dralavia.Xml.XmlHelper.LoadXml(xml);

			XmlNode root = XmlDocument.DocumentElement;
			
			// Nodes are added before links so each link can refer to nodes already in the
			// container.
			XmlNode nodesElement = root.ChildNodes.GetNamedItem("nodes");
			
			if (nodesElement != null)
			{
				foreach (XmlNode child in nodesElement.ChildNodes)
				{
					this.ParseNode(child as XmlElement);
				}
			}

			XmlNode linksElement = root.ChildNodes.GetNamedItem("links");
			
			if (linksElement != null)
			{
				foreach (XmlNode child in linksElement.ChildNodes)
				{
					this.ParseLink(child as XmlElement);
				}
			}

		}

		public void ParseXML(TextAsset xml)
		{
			XML = xml;

			// Same parse as the string overload, but the document is read from the asset's text.
			XmlDocument = new XmlDocument();
			XmlDocument.LoadXml(xml.text);

			XmlNode root = XmlDocument.DocumentElement;

			XmlNode nodesElement = root.ChildNodes.GetNamedItem("nodes");

			if (nodesElement != null)
			{
				foreach (XmlNode child in nodesElement.ChildNodes)
				{
					this.ParseNode(child as XmlElement);
				}
			}

			XmlNode linksElement = root.ChildNodes.GetNamedItem("links");

			if (linksElement != null)
			{
				foreach (XmlNode child in linksElement.ChildNodes)
				{
					this.ParseLink(child as XmlElement);
				}
			}
		}


		
		public void ParseNode(XmlElement element)
		{
			CNode node = base.CreateNodeFromXML(element);
			this.AddNode(node);
		}

		public void ParseLink(XmlElement element)
		{
			CNodeLink nodeLink = base.CreateNodeLinkFromXML(element);
			base.AddLink(nodeLink);
		}

		public override void AddNode(CNode node)
		{
			CQuestNode questNode = node as CQuestNode;

			if (questNode != null)
			{
				// Gives the quest node a way back to this container before the base class stores
				// it.
				questNode.ParentContainer = this;
			}

			base.AddNode(node);
		}

		public void SerializeToSaveGame(CSerializedAchievement achievement)
		{
			foreach (CNode node in m_Nodes)
			{
				CQuestNode questNode = node as CQuestNode;

				// Nodes that are not quest nodes have nothing to save here.
				if (questNode == null)
				{
					continue;
				}

				// Nodes without a serializable form are left out of the save.
				CSerializedQuestNode iSerializeable = questNode.GetISerializeable();
				if (iSerializeable == null)
				{
					continue;
				}

				questNode.SerializeToSavegame(iSerializeable);
				achievement.AddSerializedNode(questNode.ID, iSerializeable);
			}


			// Cleared only after every node has been written, so IsDirty stays true if
			// serialization throws partway.
			Dirty = false;
		}


		public void DeSerializeFromSaveGame(CSerializedAchievement serializedAchievement)
		{
			SimpleJSON.JSONNode nodes = serializedAchievement.GetNodes();
			if (nodes != null && nodes.Count > 0)
			{
				if (nodes.Count > 0)
				{
					// Keys are node IDs as decimal strings, so "12" restores node 12; a
					// non-numeric key throws.
					foreach (string propId in nodes.Keys)
					{
						int nodeId = 0;
						if (!Int32.TryParse(propId, out nodeId))
						{
							throw new GameConfigException("Could not parse integer from key: '"+propId+"'");
						}

						// Unknown ids and nodes without a serializable form are logged and
						// skipped, not treated as fatal.
						CQuestNode questNode = GetNode(nodeId) as CQuestNode;
						
						if (questNode != null)
						{
							CSerializedQuestNode iSerializeable = questNode.GetISerializeable();
							if (iSerializeable != null)
							{
								iSerializeable.FromJSON(nodes[propId], true);
								questNode.DeSerializeFromSaveGame(iSerializeable);
							}
							else
							{
								CDralaviaDebug.LogError("Node of type '" + questNode.GetType().Name + "' has no ISerializeable but serialized data in achievement " + serializedAchievement.uid);
							}
						}
						else
						{
							CDralaviaDebug.LogError("There is no node with id '" + nodeId + "' in achievement " + serializedAchievement.uid);
						}
					}
				}
				
				return;
			}

			// A null or empty node set throws; CAchievementManager.OnDeSerialize catches this and
			// replaces the achievement with a fresh one.
			throw new GameConfigException("There are no serialized nodes for achievement with id '" + serializedAchievement.uniqueId + "'!");
		}

		
		public bool IsDirty
		{
			get{return Dirty;}
		}


		public CQuest Quest
		{
			// Achievement containers belong to no quest; IsAchievementContainer reports this kind
			// of container.
			get { return null; }
		}



		public CAchievement Achievement
		{
			get { return m_Achievement; }
			set { m_Achievement = value; }
		}


		public bool IsAchievementContainer
		{
			get { return true; }
		}


		public void NotifyNodeNeedsUpdate(CQuestNode node)
		{
			m_UpdateQueue.Enqueue(node);
		}
	
		public CNodeContainer NodeContainer
	{
		get
		{
			return this;
		}
	}	
	}
}
