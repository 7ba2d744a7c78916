/*
 * Once the Trigger input turns true, registers a callback with the logic manager and watches logic
 * events for the configured action, optionally narrowed to one quest's logic or one logic class
 * name. A match sets LogicAdded; the next Update unregisters the callback, sets the Triggered
 * output and, when SerializeToSaveGame is true, marks the parent container dirty. Filter settings
 * come from XML, while the savegame keeps only LogicAdded.
 */
using EnumExtensions;
using HarborMaster;
using Dralavia;
using Dralavia.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Waits until a logic was added to the specified UI.
/// </summary>
public class CQuestTutorialWaitForDialogNode : CQuestTutorialNode
{
	private bool m_LogicAdded = false;
	private bool m_Triggered = false;
	private bool m_FilterClassName = false;
	private string m_ClassName;
	private bool m_FilterQuest = false;
	private string m_QuestName = string.Empty;
	/// <summary>
	/// Compared against each event's action; without an "action" attribute in the XML it keeps the
	/// enum's default value.
	/// </summary>
	private CLogicManager.EAction m_Action;

	public bool LogicAdded
	{
		get
		{
			return m_LogicAdded;
		}
		set
		{
			m_LogicAdded = value;
		}
	}

	public bool Triggered
	{
		get
		{
			return m_Triggered;
		}
		set
		{
			m_Triggered = value;
		}
	}

	public bool FilterByClassName
	{
		get
		{
			return m_FilterClassName;
		}
		set
		{
			m_FilterClassName = value;
		}
	}

	public string ClassName
	{
		get
		{
			return m_ClassName;
		}
		set
		{
			m_ClassName = value;
		}
	}

	public bool FilterQuestDialog
	{
		get
		{
			return m_FilterQuest;
		}
		set
		{
			m_FilterQuest = value;
		}
	}

	public string QuestName
	{
		get
		{
			return m_QuestName;
		}
		set
		{
			m_QuestName = value;
		}
	}

	public CLogicManager.EAction Action
	{
		get
		{
			return m_Action;
		}
		set
		{
			m_Action = value;
		}
	}

	public override void Update ()
	{
		base.Update ();

		CGenericNodeContactValue<bool> trigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<bool> triggeredOutput = GetOutput("Triggered") as CGenericNodeContactValue<bool>;

		// m_Triggered makes this run once, so the listener is added a single time.
		if (!m_Triggered && trigger != null && trigger.Value)
		{
			// Start waiting
			m_Triggered = true;
			CLogicManager.Instance.AddListener(OnLogic);
		}

		if (m_Triggered && m_LogicAdded && triggeredOutput != null && !triggeredOutput.Value)
		{
			// The Logic has arrived. Trigger out
			CLogicManager.Instance.RemoveListener (OnLogic);
			triggeredOutput.Value = true;

                        if ( SerializeToSaveGame == true )
                            ParentContainer.SetDirty();
		}
	}

	private void OnLogic(CLogic logic, CLogicManager.EAction action)
	{
		CDralaviaDebug.Log ("Logic Event: " + action.ToString () + " Type: " + logic.GetType ().Name);

		if (action == m_Action)
		{
			// The quest filter takes precedence: when it is on, the class name filter is ignored
			// and only a CQuestLogic whose quest name equals m_QuestName matches; other logic
			// types never match.
			if (m_FilterQuest)
			{
				CQuestLogic questLogic = logic as CQuestLogic;
				if (questLogic != null)
				{
					if (CQuestManager.Instance.GetQuestName(questLogic.Quest.uid) == m_QuestName)
					{
						m_LogicAdded = true;
					}
				}
			}
			else if (!m_FilterClassName || m_ClassName == logic.GetType().Name)
			{
				// With the class filter off any logic type matches; with it on, the runtime type's
				// short name, without namespace, must equal m_ClassName exactly.
				m_LogicAdded = true;
			}
		}
	}

	public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize(myNode, serializedContacts, useReflection);

		XmlHelper.AddAttribute(myNode, "action", m_Action.ToString());
		XmlHelper.AddAttribute(myNode, "filterClassName", m_FilterClassName.ToString());
		XmlHelper.AddAttribute(myNode, "className", m_ClassName);
		XmlHelper.AddAttribute(myNode, "filterQuest", m_FilterQuest.ToString());
		XmlHelper.AddAttribute(myNode, "questName", m_QuestName.ToString());
	}

	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);

		string loaded;
		if (XmlHelper.ParseString (myNode, "action", out loaded))
		{
			m_Action = loaded.ToEnum<CLogicManager.EAction>();
		}

		// These out parameters are always overwritten by the parse calls, whatever they return,
		// unlike m_Action, which changes only when its attribute parses.
		XmlHelper.ParseBool(myNode, "filterClassName", out m_FilterClassName);
		XmlHelper.ParseBool(myNode, "filterQuest", out m_FilterQuest);
		XmlHelper.ParseString(myNode, "className", out m_ClassName);
		XmlHelper.ParseString(myNode, "questName", out m_QuestName);
	}

	public override CSerializedQuestNode GetISerializeable()
	{
		return new CSerializedQuestNode();
	}

	public override void SerializeToSavegame(CSerializedQuestNode serialized)
	{
		base.SerializeToSavegame(serialized);		

		CSerializedQuestNode serializedNode = (CSerializedQuestNode)serialized;
		serializedNode.Add("t", m_LogicAdded);
	}

	public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
	{
		base.DeSerializeFromSaveGame(serialized);

		CSerializedQuestNode serializedNode = serialized;
		m_LogicAdded = serializedNode["t"].AsBool;

		// A node saved while still waiting restores with Triggered false, so its next Update
		// registers the listener again if the Trigger input is true.
		m_Triggered = m_LogicAdded;
	}
}
