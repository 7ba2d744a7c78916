/*
 * Root node of an achievement graph, looked up by CAchievement under the name Achievement
 * Achieved. Its typed inputs provide the title, description, image and reward, and every input
 * carrying an achievement condition joins the condition list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{
[NodeEditor( "Achievement Achieved" ,"Achievements/", IsTriggerNode = false, CreateOutputExecutionNode = false )]
[NodeInputContact( "DescriptionLocaId", typeof( CIntContact ) )]
[NodeInputContact( "TitleLocaId", typeof( CIntContact ) )]
[NodeInputContact( "Image", typeof( CImageContact ) )]
[NodeInputContact( "Reward", typeof( CResourceContact ) )]
public class CAchievementAchievedNode : CAchievementNode
{
    public int TitleLocaId
    {
        get
        {
            // Reads 0 when the input is missing or is not an int contact; DescriptionLocaId
            // behaves the same way.
            var lIntValue = GetInput( "TitleLocaId" ) as CGenericNodeContactValue< int >;
            if( lIntValue != null )
                return lIntValue.Value;
            return 0;
        }
    }

    public int DescriptionLocaId
    {
        get
        {
            var lIntValue = GetInput( "DescriptionLocaId" ) as CGenericNodeContactValue< int >;
            if( lIntValue != null )
                return lIntValue.Value;
            return 0;
        }
    }

    public Tk2dImageIdentifier ImageIdentifier
    {
        get
        {
            var lIntValue = GetInput( "Image" ) as CImageContact;
            if( lIntValue != null )
                return lIntValue.Value;
            // Image and reward read null when their input is absent or of another type.
            return null;
        }
    }
    public CResourceTable Reward
    {
        get
        {
            var lInput = GetInput( "Reward" ) as CGenericNodeContactValue< CResourceTable >;
            if( lInput != null )
                return lInput.Value;
            return null;
        }
    }

    public List< CAchievementCondition > GetConditions()
    {
        var lConditions = new List< CAchievementCondition >();
        // Scans every input contact and keeps those whose value is a CAchievementCondition,
        // skipping null values; a new list is built on each call.
        foreach( CNodeContact lNode in InputNodes )
        {
            var lValueNode = lNode as CGenericNodeContactValue< CAchievementCondition >;
            if( lValueNode == null )
                continue;
            if( lValueNode.Value != null )
                lConditions.Add( lValueNode.Value );
        }
        return lConditions;
    }
}
}
