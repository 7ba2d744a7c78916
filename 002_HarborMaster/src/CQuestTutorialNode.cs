using Dralavia;
using Dralavia.Xml;
using System.Collections.Generic;

/// <summary>
/// Quests Nodes that do some tutorial-specific stuff here
/// </summary>

public class CQuestTutorialNode : CQuestNode
{
    private bool m_SerializeToSaveGame = true;

    /// <summary>
    /// If true the states of this instance will not only be serialized
    /// instantitly to a quest instance in the savegame but AFTER the
    /// savegame was written, too.
    /// Override the appropriate methods to make this work.
    /// If false this node will not be stored in the savegame but ONLY in the
    /// quest instance.
    /// 
    /// This should be set to false for all continuous "living" nodes, because
    /// it probably causes a savegame write for each update cycle.
    /// </summary>
    public bool SerializeToSaveGame
    {
        get { return this.m_SerializeToSaveGame; }
        set { this.m_SerializeToSaveGame = value; }
    }

    /// <summary>
    /// Writes the flag next to the base node data, so a node loaded from this XML keeps the same
    /// save-game behaviour.
    /// </summary>
    public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        XmlHelper.AddAttribute(myNode, "serializeToSaveGame", this.m_SerializeToSaveGame.ToString());
    }

    /// <summary>
    /// A node whose XML lacks the attribute or holds a bad value keeps its current flag value,
    /// which starts as true.
    /// </summary>
    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        bool serializeToSaveGame;
        if (XmlHelper.ParseBool(myNode, "serializeToSaveGame", out serializeToSaveGame))
            this.m_SerializeToSaveGame = serializeToSaveGame;
    }
}
