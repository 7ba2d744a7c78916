/*
 * Runtime state of one achievement, driven by a node graph loaded from an XML asset. Awake parses
 * the graph into a node container, reads its version attribute and finds the Achievement Achieved
 * node, whose inputs supply the title, description, image, reward and condition list. Completion
 * and progress are derived from those conditions each time they are queried. Claim pays out the
 * reward at most once, and Serialize and DeSerialize move the claimed flag and node state to and
 * from save games.
 */
using System;
using System.Collections.Generic;
using HarborMaster.KPI;
using UnityEngine;
using Dralavia;
using Dralavia.Xml;

namespace HarborMaster
{
public class CAchievement : MonoBehaviour
{
    public int uid;

    [SerializeField]
    private TextAsset m_XMLPath;

    public CAchievementInfo achievementInfo;

    private bool mIsClaimed;
    private int mVersionNumber;
    private string mAchievementName;
    private CAchievementAchievedNode mAchievementAchievedNode;
    /// <summary>
    /// Replaced in Awake by a container that is linked back to this achievement.
    /// </summary>
    private CAchievementNodeContainer mNodeContainer = new CAchievementNodeContainer();

    public int TitleLocaId { get { return mAchievementAchievedNode.TitleLocaId; } }
    public int DescriptionLocaId { get { return mAchievementAchievedNode.DescriptionLocaId; } }
    public Tk2dImageIdentifier ImageIdentifier { get { return mAchievementAchievedNode.ImageIdentifier; } }

    public List< CAchievementCondition > GetConditions() { return mAchievementAchievedNode.GetConditions(); }

    /// <summary>
    /// Done when every condition is either currently done or was completed earlier; with no
    /// conditions it is true.
    /// </summary>
    public bool IsDone { get
    {
        bool lIsDone = true;
        var lConditions = GetConditions();
        foreach( var lCondition in lConditions )
        {
            lIsDone = lIsDone && ( lCondition.IsDone || lCondition.ConditionCompleted );
        }
        return lIsDone;
    } }

    public bool IsClaimed { get { return mIsClaimed; } }

    public CResourceTable Reward { get { return mAchievementAchievedNode.Reward; } }

    public string AchievementName
    {
        set
        {
            mAchievementName = value;
        }
        get
        {
            return mAchievementName;
        }
    }
    public CAchievementNodeContainer NodeContainer { get { return mNodeContainer; } set { mNodeContainer = value; } }

    public TextAsset XMLPath { get { return m_XMLPath; } set { m_XMLPath = value; } }

    public int VersionNumber { get { return mVersionNumber; } }

    public bool IsDirty { get { return mNodeContainer.IsDirty; } }

    public void Awake()
    {
        mNodeContainer = new CAchievementNodeContainer();
        mNodeContainer.Achievement = this;
        mNodeContainer.ParseXML( XMLPath );
        // The version from the XML root element is saved with each serialized achievement.
        XmlHelper.ParseInt( mNodeContainer.XmlDocument.DocumentElement, "version", out mVersionNumber );        
        mAchievementAchievedNode = mNodeContainer.GetNode( "Achievement Achieved" ) as CAchievementAchievedNode;
        if( mAchievementAchievedNode == null )
        {
            CDralaviaDebug.LogWarning( "Could not find Achievement Achieved Node in quest XML: " + XMLPath );
        }
        mAchievementAchievedNode.OnUpdate();
    }

    public void OnUpdate()
    {
        // The achievement name labels the profiler sample for this update.
        Profiler.BeginSample( mAchievementName );
        mNodeContainer.Update();
        Profiler.EndSample();
    }

    public void Claim()
    {
        // The guard makes the reward pay out at most once, and only after completion.
        if( IsDone && !mIsClaimed )
        {
            mIsClaimed = true;
            // Marks the node state dirty so IsDirty reports the changed claim.
            mNodeContainer.SetDirty();
            // The generation notice is sent before the reward is added to the player's resources,
            // and the achievement manager is told last.
            CPlayerManager.Instance.NotifyResourceGenerated( CRTypes.EResourceGenerationCause.AchievementReward , uid, Reward );
            CPlayerManager.Instance.AdjustResourceAmount( Reward, true, new CResourceKPI( EKPIReason.REASON_ACHIEVEMENT, uid, -1 ) );
            CAchievementManager.Instance.NotifyAchievementClaimed( this );
        }
    }

    public int CalcMaxProgress()
    {
        var lConditions = GetConditions();
        int lTotalValue = 0;
        foreach( var lCondition in lConditions )
        {
            lTotalValue += lCondition.MaxProgress;
        }
        return lTotalValue;
    }

    public int CalcCurrentProgress()
    {
        var lConditions = GetConditions();
        int lTotalValue = 0;
        foreach( var lCondition in lConditions )
        {
            // A completed condition counts its full maximum, even if its live progress is lower.
            lTotalValue += !lCondition.ConditionCompleted ? lCondition.CurProgress : lCondition.MaxProgress; // Make sure we count in new progress
        }
        return lTotalValue;
    }

    public float CalcCurrentProgressPercent()
    {
        var lConditions = GetConditions();
        int lTotalCurValue = 0;
        int lTotalMaxValue = 0;
        foreach( var lCondition in lConditions )
        {
            lTotalCurValue += !lCondition.ConditionCompleted ? lCondition.CurProgress : lCondition.MaxProgress; // Make sure we count in new progress
            lTotalMaxValue += lCondition.MaxProgress;
        }
        // Example: one condition at 3 of 5 plus one completed condition with maximum 10 give 13 /
        // 15, about 0.87; the result is clamped to 0..1.
        return Mathf.Clamp( (float)lTotalCurValue / (float)lTotalMaxValue, 0.0f, 1.0f );
    }

    public CSerializedAchievement Serialize()
    {
        // uid must be assigned before saving.
        CDralaviaDebug.Assert( uid != -1, "Achievement uid is not set!" );
        var lAchievementSerialized = new CSerializedAchievement();

        lAchievementSerialized.alvarioId = achievementInfo.AlvarioId;
        lAchievementSerialized.uid = uid;
        lAchievementSerialized.versionNumber = mVersionNumber;
        lAchievementSerialized.isDone = this.IsDone;
        lAchievementSerialized.isClaimed = mIsClaimed;

        // Node state is written into the same object after the header fields.
        mNodeContainer.SerializeToSaveGame( lAchievementSerialized );

        return lAchievementSerialized;
    }

    public void DeSerialize( CSerializedAchievement _data )
    {
        // Any failure is rethrown as GameConfigException naming the achievement uid, with the
        // original exception as inner exception.
        try
        {
            mIsClaimed = _data.isClaimed;
            mNodeContainer.DeSerializeFromSaveGame( _data );
        }
        catch( Exception e )
        {
            throw new GameConfigException( "Failed deserializing Achievement " + _data.uid, e );
        }
    }

    public void OnAchievementAdded()
    {
        // Clears the shared updated-node list and updates the achieved node with
        // CExecContact.DoExecutions off, then turns executions back on before telling every node
        // it was added.
        CQuestNode.UpdatedList.Clear();
        CExecContact.DoExecutions = false;
        mAchievementAchievedNode.OnUpdate();
        CExecContact.DoExecutions = true;
        foreach( CQuestNode lNode in mNodeContainer.Nodes )
        {
            lNode.OnQuestAdded( false );
        }
    }
}
}
