/*
 * Event node that subscribes to the achievement manager's completion event in Initialize and
 * unsubscribes in OnFinished.
 */
using UnityEngine;

namespace HarborMaster
{
[NodeEditor( "Achievement Completed", "Events/", IsTriggerNode = true )]
public class CAchievementCompletedEventNode : CQuestNode
{
    public override void Initialize( int id, string name )
    {
        base.Initialize( id, name );
        CAchievementManager.Instance.OnAchievementCompleted += OnAchivementCompleted;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        CAchievementManager.Instance.OnAchievementCompleted -= OnAchivementCompleted;
    }

    private void OnAchivementCompleted( CAchievement _Achievement )
    {
        // Reacts to any achievement's completion, but only requests an update when its container
        // is an achievement container.
        if( ParentContainer.IsAchievementContainer )
        {
            ParentContainer.NotifyNodeNeedsUpdate( this );
        }
    }
}
}
