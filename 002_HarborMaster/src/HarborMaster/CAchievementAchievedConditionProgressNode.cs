/*
 * Condition with numeric progress: after the base update, each Update copies the Progress, Max
 * Progress and Is Percentage inputs into the shared condition and flags it as having progress.
 */
using Dralavia.Xml;
using UnityEngine;

namespace HarborMaster
{
[NodeInputContact( "Progress", typeof( CIntContact ) )]
[NodeInputContact( "Max Progress", typeof( CIntContact ) )]
[NodeInputContact( "Is Percentage", typeof( CBoolContact ) )]
[NodeEditor( "Achievement Condition Progress","Achievements/" )]
public class CAchievementAchievedConditionProgressNode : CAchievementAchievedConditionNode
{
    public override void Update()
    {
        base.Update();
        var lProgressNode = GetInput( "Progress" ) as CGenericNodeContactValue< int >;
        var lMaxProgressNode = GetInput( "Max Progress" ) as CGenericNodeContactValue< int >;
        var lIsPercentageNode = GetInput( "Is Percentage" ) as CGenericNodeContactValue< bool >;
        m_Condition.HasProgress = true;
        m_Condition.CurProgress = lProgressNode.Value;
        m_Condition.MaxProgress = lMaxProgressNode.Value;
        m_Condition.IsPercentage = lIsPercentageNode.Value;
        // The latch is applied again after the new values are stored, so a condition that becomes
        // done in this update is recorded as completed right away.
        m_Condition.ConditionCompleted = m_Condition.ConditionCompleted || m_Condition.IsDone;
    }
}
}
