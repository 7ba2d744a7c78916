using HarborMaster;

/// <summary>
/// Fires OnTrigger once, the first time its "Trigger" input is true, and shows that on its
/// "Triggered" output. The fired state is kept in the save game under "t".
/// </summary>
public class CQuestBooleanTriggerNode : CQuestNode
{
	private bool m_Triggered = false;

	public bool Triggered
	{
		get { return m_Triggered; }
		set { m_Triggered = value; }
	}

	protected virtual void OnTrigger()
	{
		m_Triggered = true;
		ParentContainer.SetDirty();
	}

	public override void Update()
	{
		base.Update();

		CGenericNodeContactValue<bool> trigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<bool> outTriggered = GetOutput("Triggered") as CGenericNodeContactValue<bool>;

		if (!m_Triggered && trigger != null && trigger.Value)
		{
			OnTrigger();
		}

		if (outTriggered != null)
		{
			outTriggered.Value = m_Triggered;
		}
	}

	public override CSerializedQuestNode GetISerializeable()
	{
		return new CSerializedQuestNode();
	}

	public override void SerializeToSavegame(CSerializedQuestNode serialized)
	{
		base.SerializeToSavegame(serialized);
		serialized.Add("t", m_Triggered);
	}

	public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
	{
		base.DeSerializeFromSaveGame(serialized);
		m_Triggered = serialized["t"].AsBool;
	}
}
