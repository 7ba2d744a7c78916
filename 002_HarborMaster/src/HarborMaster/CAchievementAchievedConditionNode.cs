/*
 * Base node for one achievement condition: it owns a CAchievementCondition and, on each Update,
 * refreshes its localized text and image and publishes it on the Achievement Condition output.
 * ConditionCompleted is latched, so once a condition is done it stays completed, and the latch is
 * kept in save games under the key t. The text id, display type and image name are stored as XML
 * attributes of the node.
 */
using System.Collections.Generic;
using Dralavia.Xml;
using UnityEngine;

namespace HarborMaster
{
[NodeOutputContact( "Achievement Condition", typeof( CAchievementConditionContact ) )]
public class CAchievementAchievedConditionNode : CQuestNode
{
    private int mTextLocaId;
    private EDisplayType mDisplayType;
    private string mDisplayImageName = string.Empty;

    /// <summary>
    /// Subclasses fill in the progress or done state after calling base.Update.
    /// </summary>
    protected CAchievementCondition m_Condition = new CAchievementCondition();

    public int TextLocaId
    {
        get { return  mTextLocaId; }
        set { mTextLocaId = value; }
    }
    public EDisplayType DisplayType
    {
        get { return mDisplayType; }
        set { mDisplayType = value; }
    }
    public string DisplayImageName
    {
        get { return mDisplayImageName; }
        set { mDisplayImageName = value; }
    }
    public string GetFormattedText()
    {
        // The localized text is passed through CNodeStringFormatter together with this node, so
        // the formatter can use the node's data.
        string lText = CSingleton< CDralaviaLocaManager >.GetInstance().Get( mTextLocaId );
        return CNodeStringFormatter.GetFormattedText( lText, this );
    }

    public override void Update()
    {
        base.Update();

        m_Condition.FormattedText = GetFormattedText();
        m_Condition.ImageIdentifier = new Tk2dImageIdentifier( mDisplayType, mDisplayImageName );
        // Latch: once true it stays true, even if IsDone later turns false; here it sees the
        // values from the previous update, because subclasses set them after this call.
        m_Condition.ConditionCompleted = m_Condition.ConditionCompleted || m_Condition.IsDone;

        var lConditionOutputNode = GetOutput( "Achievement Condition" ) as CGenericNodeContactValue< CAchievementCondition >;
        // The same condition object is handed out on every update, so readers see later changes to
        // it.
        lConditionOutputNode.Value = m_Condition;
    }

    public override void Serialize( XmlNode myNode, Dictionary< CNodeContact, XmlElement > serializedContacts, bool useReflection )
    {
        base.Serialize( myNode, serializedContacts, useReflection );
        var textLocaAttribute = new XmlAttribute( myNode );
        textLocaAttribute.Name = "textLocaId";
        textLocaAttribute.InnerText = TextLocaId.ToString();
        // textLocaId is written as an explicit attribute; the other two go through XmlHelper.
        myNode.AddAttribute( textLocaAttribute );

        XmlHelper.AddAttribute( myNode, "displayType", DisplayType.ToString() );
        XmlHelper.AddAttribute( myNode, "displayImageName", DisplayImageName.ToString() );
    }

    public override void DeSerialize( XmlNode myNode )
    {
        base.DeSerialize( myNode );
        int lTextLocaId;
        // TextLocaId keeps its current value if the attribute is missing or not an integer.
        if( XmlHelper.ParseInt( myNode, "textLocaId", out lTextLocaId ) )
            TextLocaId = lTextLocaId;
        XmlHelper.ParseString( myNode, "displayImageName", out mDisplayImageName );
        XmlHelper.ParseEnum< EDisplayType >( myNode, "displayType", out mDisplayType );
    }

    public override HarborMaster.CSerializedQuestNode GetISerializeable()
    {
        return new CSerializedQuestNode();
    }

    public override void DeSerializeFromSaveGame( HarborMaster.CSerializedQuestNode serialized )
    {
        base.DeSerializeFromSaveGame( serialized );
        // Restores the latched completion, so a satisfied condition stays satisfied after loading.
        m_Condition.ConditionCompleted = serialized[ "t" ].AsBool;
    }

    public override void SerializeToSavegame( HarborMaster.CSerializedQuestNode serialized )
    {
        base.SerializeToSavegame( serialized );
        serialized.Add( "t", m_Condition.ConditionCompleted );
    }
}
}
