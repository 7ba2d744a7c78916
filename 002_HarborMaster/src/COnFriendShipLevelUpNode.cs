/*
 * Quest trigger node that outputs the player's friendship level after a level-up. The handler
 * stores the new level and asks the container to update the node, and Update copies it to the
 * Level output. Only the latest level is kept.
 */
using UnityEngine;
using HarborMaster;

[NodeEditor("On Friend Ship Level Up", "Events/", IsTriggerNode = true)]
[NodeOutputContact("Level", typeof(CIntContact))]
public class COnFriendShipLevelUpNode : CQuestNode
{
    private int mLevel;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
        // Subscribes only while the game runs, so instances created in the editor don't attach to
        // CPlayerManager.
        if (Application.isPlaying)
            CPlayerManager.Instance.OnPlayerFriendShipLevelUp += OnLevelUp;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        CPlayerManager.Instance.OnPlayerFriendShipLevelUp -= OnLevelUp;
    }

    public override void Update()
    {
        base.Update();

        var output = GetOutput("Level") as CIntContact;
        output.Value = mLevel;
    }

    private void OnLevelUp(int level)
    {
        mLevel = level;
        ParentContainer.NotifyNodeNeedsUpdate(this);
    }
}
