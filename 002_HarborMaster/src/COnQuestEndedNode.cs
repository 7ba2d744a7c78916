/*
 * Quest trigger node that reports ended quests. Each end event from CQuestManager is queued and
 * followed by an update request. Each Update dequeues one entry and writes its id, success flag
 * and quest name to the outputs. Several quests ending before the next update are therefore
 * delivered one per update instead of overwriting each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;

[NodeEditor("On Quest Ended", "Events/", IsTriggerNode = true)]
[NodeOutputContact("Quest Id", typeof(CIntContact))]
[NodeOutputContact("Successful", typeof(CBoolContact))]
[NodeOutputContact("Quest Prefab Name", typeof(CStringContact))]
public class COnQuestEndedNode : CQuestNode
{
    /// <summary>
    /// TQuestEnded is filled field by field without new, so it is a struct and each queued entry is
    /// its own copy.
    /// </summary>
    private Queue<TQuestEnded> mQuestQueue = new Queue<TQuestEnded>();

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
        if (Application.isPlaying)
            CQuestManager.Instance.OnQuestEnded += OnQuestEnded;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
    }

    public override void Update()
    {
        base.Update();

        var output = GetOutput("Quest Id") as CIntContact;
        var output2 = GetOutput("Successful") as CBoolContact;
        var output3 = GetOutput("Quest Prefab Name") as CStringContact;
        if (mQuestQueue.Count > 0)
        {
            TQuestEnded data = mQuestQueue.Dequeue();
            output.Value = data.quest.uid;
            output2.Value = data.successful;
            output3.Value = CQuestManager.Instance.GetQuestName(data.quest.uid);
        }
        else
        {
            // With the queue empty, the outputs fall back to 0, false and an empty name.
            output.Value = 0;
            output2.Value = false;
            output3.Value = String.Empty;
        }
    }

    private void OnQuestEnded(CQuest quest, bool successful)
    {
        TQuestEnded data;
        data.quest = quest;
        data.successful = successful;
        mQuestQueue.Enqueue(data);
        ParentContainer.NotifyNodeNeedsUpdate(this);
    }
}
