/*
 * Once the Trigger input turns true, installs itself as the global entity selection and GUI button
 * filter, refusing all but the always-allowed buttons, and listens for entity removal. The first
 * removal sets BuildingUpgraded, and the next Update then sets the Triggered output and removes
 * the listener and filters.
 */
using HarborMaster;
using Dralavia;
using Dralavia.Xml;
using UnityEngine;

/// <summary>
/// Waits until a upgraded building was removed
/// </summary>
public class CQuestTutorialWaitForBuildingRemoved : CQuestTutorialNode, HarborMaster.IEntitySelectionFilter, IGuiButtonFilter
{
	private bool m_Triggered = false;
	private bool m_BuildingUpgraded = false;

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

	public bool BuildingUpgraded
	{
		get
		{
			return m_BuildingUpgraded;
		}
		set
		{
			m_BuildingUpgraded = value;
		}
	}

	public override void Update ()
	{
		base.Update ();

		CGenericNodeContactValue<bool> trigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<bool> triggeredOutput = GetOutput("Triggered") as CGenericNodeContactValue<bool>;

		// m_Triggered makes this run once, so the handler is never added to OnEntityRemoved a
		// second time.
		if (!m_Triggered && trigger != null && trigger.Value)
		{
			// Remove Building is available...
			m_Triggered = true;

			// Register for building removed events and make sure upgrading is not allowed during that time
			CEntityManager.Instance.OnEntityRemoved += this.OnEntityRemoved;
			CEntityManager.Instance.SelectionFilter = this;
			CGuiButton.ButtonFilter = this;
		}

		if (m_BuildingUpgraded && triggeredOutput != null && !triggeredOutput.Value)
		{
			// Building was upgraded. Remove restrictions
			triggeredOutput.Value = true;
			CEntityManager.Instance.OnEntityRemoved -= this.OnEntityRemoved;
			// Each filter is cleared only while it is still this node, so a filter another node
			// installed in the meantime is left in place.
			if (CEntityManager.Instance.SelectionFilter == this)
			{
				CEntityManager.Instance.SelectionFilter = null;
			}
			if (CGuiButton.ButtonFilter == this)
			{
				CGuiButton.ButtonFilter = null;
			}
		}
	}

	private void OnEntityRemoved(CEntity _Entity)
	{
		// Any removed entity sets the flag; the entity itself is not inspected.
		m_BuildingUpgraded = true;
	}

	public override CSerializedQuestNode GetISerializeable()
	{
		return new CSerializedQuestNode();
	}

	public override void SerializeToSavegame(CSerializedQuestNode serialized)
	{
		base.SerializeToSavegame(serialized);

		CSerializedQuestNode serializedNode = (CSerializedQuestNode)serialized;
		serializedNode.Add("t", m_BuildingUpgraded);
	}

	public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
	{
		base.DeSerializeFromSaveGame(serialized);

		CSerializedQuestNode serializedNode = serialized;
		m_BuildingUpgraded = serializedNode["t"].AsBool;

		// Triggered is restored from the saved flag, so a node saved mid-wait (flag false)
		// re-subscribes and re-installs both filters on its next Update if Trigger is still true.
		m_Triggered = m_BuildingUpgraded;
	}

	public bool EntityAllowed(CEntity selected, bool released)
	{
		// NO entity can be selected
		return false;
	}

	public bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState targetState)
	{
		// Button names must equal the button's GameObject name exactly; every other button is
		// refused.
		foreach (string allowedButtonsName in CQuestTutorialButtonNode.AlwaysAllowedButtons)
		{
			if (allowedButtonsName == _Button.gameObject.name)
			{
				return true;
			}
		}
		// All buttons disabled
		return false;
	}
}
