/*
 * Yes-or-no condition: each Update copies the Condition input into IsDone and marks the condition
 * as having no progress.
 */
using Dralavia.Xml;
using UnityEngine;

namespace HarborMaster
{
[NodeInputContact( "Condition", typeof( CBoolContact ) )]
[NodeEditor( "Achievement Condition", "Achievements/" )]
public class CAchievementAchievedSimpleConditionNode : CAchievementAchievedConditionNode
{
    public override void Update()
    {
        base.Update();
        var lCondition = GetInput( "Condition" ) as CGenericNodeContactValue< bool >;
        m_Condition.HasProgress = false;
        m_Condition.IsDone = lCondition.Value;
        // Completion latches as soon as the input has been true once.
        m_Condition.ConditionCompleted = m_Condition.ConditionCompleted || m_Condition.IsDone;
    }
}
}
