/*
 * Contract for a quest node holder: dirty tracking, its quest or achievement, a node container,
 * and node-update notification.
 */
using System;


namespace HarborMaster
{
    public interface IHarborWorldNodeContainer
    {
        void SetDirty();
        Boolean IsDirty { get; }

        CQuest Quest { get; }
        CAchievement Achievement { get; }
        Boolean IsAchievementContainer { get; }
        void NotifyNodeNeedsUpdate(CQuestNode node);

        CNodeContainer NodeContainer { get; }
    }
}
