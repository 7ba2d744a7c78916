using System.Collections.Generic;
using HarborMaster;
using HarborMaster.KPI;
using Dralavia.Xml;
using UnityEngine;

/// <summary>
/// Component of a quest prefab. It owns the quest's node graph, loaded from the graph XML named by
/// m_XMLPath, updates it every frame while the quest object is active, and reads the quest's
/// state from the graph: done and success from the end node, title, tasks and portrait from the
/// state node, reward and button text from the collect reward node.
/// </summary>
public class CQuest : MonoBehaviour
{
	public int uid = -1;

	[SerializeField]
	private string m_XMLPath;

	private int m_VersionNumber;
	private bool m_IsNew;
	private CQuestNodeContainer m_NodeContainer;
	private CQuestEndNode m_EndNode;
	private CQuestStateNode m_StateNode;
	private CQuestCollectRewardNode m_RewardNode;

	public int VersionNumer { get { return m_VersionNumber; } }

	public bool IsNew
	{
		get { return m_IsNew; }
		set { m_IsNew = value; }
	}

	public bool IsDone { get { return m_EndNode != null && m_EndNode.IsDone; } }

	public bool IsSuccessfull { get { return m_EndNode != null && m_EndNode.IsSuccessfull; } }

	public bool IsDirty { get { return m_NodeContainer.IsDirty; } }

	/// <summary>
	/// Only quests with a state node have tasks to show, and so a quest button.
	/// </summary>
	public bool HasState { get { return m_StateNode != null; } }

	/// <summary>
	/// True while the reward node is triggered and its reward not yet collected.
	/// </summary>
	public bool RewardCollectable { get { return m_RewardNode != null && m_RewardNode.Triggered && !m_RewardNode.Activated; } }

	public int QuestButtonLocaID { get { return m_RewardNode != null ? m_RewardNode.ButtonLocaID : 0; } }

	public void Awake()
	{
		m_NodeContainer = new CQuestNodeContainer();
		m_NodeContainer.Quest = this;
		m_NodeContainer.ParseXML(m_XMLPath);
		XmlHelper.ParseInt(m_NodeContainer.XmlDocument.DocumentElement, "version", out m_VersionNumber);

		m_EndNode = m_NodeContainer.GetNode<CQuestEndNode>();
		m_StateNode = m_NodeContainer.GetNode<CQuestStateNode>();
		m_RewardNode = m_NodeContainer.GetNode<CQuestCollectRewardNode>();
		if (m_EndNode == null)
		{
			CDralaviaDebug.LogWarning("Quest graph has no end node: " + m_XMLPath);
		}
	}

	public void Update()
	{
		m_NodeContainer.Update();
	}

	public void SetDirty()
	{
		m_NodeContainer.SetDirty();
	}

	public void OnQuestAdded(bool _isNew)
	{
		foreach (CNode n in m_NodeContainer.Nodes)
		{
			CQuestNode node = n as CQuestNode;
			if (node != null)
			{
				node.OnQuestAdded(_isNew);
			}
		}
	}

	public void OnFinished()
	{
		m_NodeContainer.OnFinished();
	}

	/// <summary>
	/// Marks every task as fulfilled, so the reward becomes collectable and the quest can end.
	/// </summary>
	public void AutoComplete()
	{
		if (m_StateNode != null)
		{
			m_StateNode.OverrideQuestCompleted = true;
		}
		SetDirty();
	}

	public bool IsAutoCompleted()
	{
		return m_StateNode != null && m_StateNode.OverrideQuestCompleted;
	}

	/// <summary>
	/// Pays the reward to the player once it is collectable and marks the reward node activated,
	/// which ends the quest on its next update.
	/// </summary>
	public void CollectReward()
	{
		if (!RewardCollectable)
		{
			return;
		}

		CResourceTable reward = m_RewardNode.ResourceTable;
		if (reward != null)
		{
			CRTypes.EResourceGenerationCause cause = m_RewardNode is CQuestGenericRewardNode ? CRTypes.EResourceGenerationCause.QuestGenericReward : CRTypes.EResourceGenerationCause.QuestReward;
			CPlayerManager.Instance.NotifyResourceGenerated(cause, uid, reward);
			CPlayerManager.Instance.AdjustResourceAmount(reward, true, new CResourceKPI(EKPIReason.REASON_QUEST, uid, -1));
		}
		m_RewardNode.Activate();
	}

	public CResourceTable GetRewardsOrNull()
	{
		return m_RewardNode != null ? m_RewardNode.ResourceTable : null;
	}

	public CQuestGenericCostsNode GetGenericCosts()
	{
		return m_NodeContainer.GetNode<CQuestGenericCostsNode>();
	}

	public CSerializedQuest Serialize()
	{
		CSerializedQuest serialized = new CSerializedQuest();
		serialized.uid = uid;
		serialized.versionNumber = m_VersionNumber;
		serialized.isDone = IsDone;
		serialized.isNew = m_IsNew;
		foreach (CNode n in m_NodeContainer.Nodes)
		{
			CQuestNode node = n as CQuestNode;
			if (node != null && node.IsPersistent)
			{
				serialized.isPersistent = true;
			}
		}

		m_NodeContainer.SerializeToSaveGame(serialized);
		return serialized;
	}

	public void DeSerialize(CSerializedQuest _data)
	{
		m_IsNew = _data.isNew;
		m_NodeContainer.DeSerializeFromSaveGame(_data);
	}

	public string GetTitle()
	{
		return m_StateNode != null ? m_StateNode.Title : string.Empty;
	}

	public string GetDescription()
	{
		return m_StateNode != null ? m_StateNode.Description : string.Empty;
	}

	/// <summary>
	/// Sprite name of the quest giver's portrait, e.g. "questgiver_old_pirate".
	/// </summary>
	public string GetPortraitName()
	{
		CRTypes.EQuestGiver giver = m_StateNode != null ? m_StateNode.QuestGiver : CRTypes.EQuestGiver.NONE;
		return "questgiver_" + giver.ToString().ToLower();
	}

	public string GetPortraitSmallName()
	{
		return GetPortraitName() + "_small";
	}

	public bool[] GetStates()
	{
		return m_StateNode != null ? m_StateNode.GetInputStates() : new bool[0];
	}

	public string[] GetStateTexts()
	{
		return m_StateNode != null ? m_StateNode.GetInputTexts() : new string[0];
	}

	public KeyValuePair<EDisplayType, string>[] GetImages()
	{
		return m_StateNode != null ? m_StateNode.GetImages() : new KeyValuePair<EDisplayType, string>[0];
	}
}
