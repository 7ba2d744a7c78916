using System.Collections.Generic;
using HarborMaster;
using Dralavia.Xml;

/// <summary>
/// Tutorial step that, once its "Trigger" input is true, locks every GUI button except the one
/// named by "buttonName" (and the dialog buttons in AlwaysAllowedButtons), and raises
/// "Triggered" after the player pressed that button. The pressed state is kept under "t".
/// </summary>
public class CQuestTutorialButtonNode : CQuestTutorialNode, IGuiButtonFilter
{
	/// <summary>
	/// Buttons that stay usable during any tutorial lock, so dialogs can still be closed.
	/// </summary>
	public static string[] AlwaysAllowedButtons = new string[] { "GuiButton_Ok", "GuiButton_CloseBg" };

	private string m_ButtonName = string.Empty;
	private bool m_Triggered = false;
	private bool m_ButtonPressed = false;

	public override void Update()
	{
		base.Update();

		CGenericNodeContactValue<bool> trigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<bool> triggeredOutput = GetOutput("Triggered") as CGenericNodeContactValue<bool>;

		if (!m_Triggered && !m_ButtonPressed && trigger != null && trigger.Value)
		{
			m_Triggered = true;
			CGuiButton.ButtonFilter = this;
		}

		if (m_ButtonPressed && triggeredOutput != null && !triggeredOutput.Value)
		{
			triggeredOutput.Value = true;
			if (CGuiButton.ButtonFilter == this)
			{
				CGuiButton.ButtonFilter = null;
			}
			if (SerializeToSaveGame)
				ParentContainer.SetDirty();
		}
	}

	public bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState targetState)
	{
		if (_Button.gameObject.name == m_ButtonName)
		{
			if (targetState == CStateObjects.EState.STATE_PRESSED)
			{
				m_ButtonPressed = true;
			}
			return true;
		}
		foreach (string allowedButtonsName in AlwaysAllowedButtons)
		{
			if (allowedButtonsName == _Button.gameObject.name)
			{
				return true;
			}
		}
		return false;
	}

	public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize(myNode, serializedContacts, useReflection);
		XmlHelper.AddAttribute(myNode, "buttonName", m_ButtonName);
	}

	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
		XmlHelper.ParseString(myNode, "buttonName", out m_ButtonName);
	}

	public override CSerializedQuestNode GetISerializeable()
	{
		return SerializeToSaveGame ? new CSerializedQuestNode() : null;
	}

	public override void SerializeToSavegame(CSerializedQuestNode serialized)
	{
		base.SerializeToSavegame(serialized);
		serialized.Add("t", m_ButtonPressed);
	}

	public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
	{
		base.DeSerializeFromSaveGame(serialized);
		m_ButtonPressed = serialized["t"].AsBool;
	}
}
