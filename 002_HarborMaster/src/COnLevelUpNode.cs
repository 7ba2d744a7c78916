/*
 * Quest trigger node that publishes the player's level. OnLevelUp records the level raised by
 * CPlayerManager and requests an update, and Update writes the stored value to the Level output.
 */
using UnityEngine;
using HarborMaster;

[NodeEditor("On Level Up", "Events/", IsTriggerNode = true)]
[NodeOutputContact("Level", typeof(CIntContact))]
public class COnLevelUpNode : CQuestNode
{
    private int mLevel;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
        if (Application.isPlaying)
            CPlayerManager.Instance.OnPlayerLevelUp += OnLevelUp;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // The handler is removed once the node finishes, so the manager stops calling it.
        CPlayerManager.Instance.OnPlayerLevelUp -= OnLevelUp;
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
