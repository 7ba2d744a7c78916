/*
 * Quest node holding a counter that Update raises and resets from boolean inputs. The counter is
 * published on the Count output and stored in the savegame under "c".
 */
using UnityEngine;
using HarborMaster;

public class CQuestCounterNode : CQuestNode
{
    int m_Value = 0;
    public int Value { get { return m_Value; } }

    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<bool> increment = GetInput("Increment") as CGenericNodeContactValue<bool>;
        CGenericNodeContactValue<bool> reset = GetInput("Reset") as CGenericNodeContactValue<bool>;
        CGenericNodeContactValue<int> countOutput = GetOutput("Count") as CGenericNodeContactValue<int>;

        // Raises the count once per Update while Increment is true, not once per change of the
        // input, and marks the container dirty on each raise.
        if (increment != null && increment.Value)
        {
            m_Value += 1;
            ParentContainer.SetDirty();
        }

        // Reset runs after the increment, so both being true in one update leaves 0; dirty is set
        // only when the value actually changed.
        if (reset != null && reset.Value)
        {
            int oldValue = m_Value;
            m_Value = 0;
            if (oldValue != 0) 
                ParentContainer.SetDirty();
        }

        if (countOutput != null)
        {
            countOutput.Value = m_Value;
        }
    }

    public override void SerializeToSavegame(CSerializedQuestNode serialized)
    {
        base.SerializeToSavegame(serialized);
        serialized.Add("c", m_Value);
    }

    public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
    {
        base.DeSerializeFromSaveGame(serialized);
        m_Value = serialized["c"].AsInt;
    }

    public override CSerializedQuestNode GetISerializeable()
    {
        return new CSerializedQuestNode();
    }
}
