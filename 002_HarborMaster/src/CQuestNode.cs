/*
 * Base class for the nodes of a quest or achievement graph. Each node reaches its quest or
 * achievement through the container that owns it. OnUpdate first pulls every upstream node through
 * the input links, then updates its inputs and itself. A static list shared by all nodes makes
 * sure each node runs at most once per pass. Nodes held by an achievement container then also fire
 * their "Exec" output.
 */
using System.Collections.Generic;
using System.Linq;
using Dralavia;
using Dralavia.Xml;
using UnityEngine;
using HarborMaster;

/// <summary>
/// Parent class for all custom nodes.
/// </summary>
public class CQuestNode : CNode
{
	protected IHarborWorldNodeContainer m_NodeContainer;
	/// <summary>
	/// Shared by every node in every container, and the container empties it at the start of each
	/// pass. If it is not cleared, nodes that ran in an earlier pass are skipped from then on.
	/// </summary>
	public static List< CQuestNode > UpdatedList = new List< CQuestNode > ();

	public IHarborWorldNodeContainer ParentContainer
	{
		get { return m_NodeContainer; }
		set { m_NodeContainer = value; }
	}
	
	public CQuest Quest 
	{
		get 
		{ 
			return m_NodeContainer.Quest; 
		}
	}
	
	public CAchievement Achievement 
	{
		get 
		{ 
			return m_NodeContainer.Achievement; 
		}
	}
	
	public virtual bool IsPersistent
	{
		get
		{
			return false;
		}
	}
	
	public virtual void SerializeToSavegame (CSerializedQuestNode serialized)
	{
	}

	public virtual void DeSerializeFromSaveGame (CSerializedQuestNode serialized)
	{
	}
	
	public virtual void OnQuestAdded (bool _isNew)
	{
	
	}
	
	public virtual void OnCreation ()
	{
	
	}

	public virtual CSerializedQuestNode GetISerializeable ()
	{
		return null;
	}

	/// <summary>
	/// Updates the node.
	/// 
	/// Calculates input and sets it automatically on all outputs.
	/// </summary>
	public void OnUpdate ()
	{
		// The node is recorded before recursing, so a link cycle that leads back here stops
		// instead of recursing without end.
		if (!CQuestNode.UpdatedList.Contains (this))
		{
			CQuestNode.UpdatedList.Add (this);
	
			// Update all connects to input
			foreach (CNodeContact myInput in m_Inputs)
			{
				foreach (CNodeLink link in myInput.Connections)
				{
					// Link start nodes are expected to be CQuestNodes, because the cast result is
					// used without a null check.
					CQuestNode connectedNode = link.StartNode as CQuestNode;
			
					connectedNode.OnUpdate ();
				}
				
				// The contact is read only after all of its source nodes have updated, so it picks
				// up their fresh outputs.
				myInput.Update ();
			}
	
			// update this node
			this.Update ();
			
			// For quest containers this is always false, so quest nodes never execute their Exec
			// output here.
			if (this.ParentContainer.IsAchievementContainer)
			{
				CExecContact execContact = base.GetOutput ("Exec") as CExecContact;
				
				if (execContact != null)
				{
					execContact.Execute ();
				}
			}
		}
	}
	
	public virtual void OnFinished ()
	{
	}

	public override void Update ()
	{
		base.Update ();
	}
}
