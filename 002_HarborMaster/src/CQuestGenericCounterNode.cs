/*
 * Boolean trigger node that counts how often it fires and always saves that count in the savegame
 * under "c", reading 0 when the key is absent.
 */
using HarborMaster;
public class CQuestGenericCounterNode : CQuestBooleanTriggerNode
{
    private int m_Count = 0;

    public int Count
    {
        get { return m_Count; }
        set { m_Count = value; }
    }

    override protected void OnTrigger()
    {
        // The count is raised before base.OnTrigger, so anything the base method does already sees
        // the new value.
        m_Count++;
        base.OnTrigger();
    }

    public override bool IsPersistent
    {
        get
        {
            return true;
        }
    }

    public override void SerializeToSavegame(CSerializedQuestNode serialized)
    {
        serialized.isPersistent = true;
        serialized.Add("c", m_Count);
    }

    public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
    {
        m_Count = (serialized["c"] != null) ? serialized["c"].AsInt : 0;
    }
}
