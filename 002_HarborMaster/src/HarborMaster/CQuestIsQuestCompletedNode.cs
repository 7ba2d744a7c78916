/*
 * A quest-graph node that reports whether one quest is completed. On each Update it asks the quest
 * manager about the stored quest id and writes the answer to its boolean "Completed" output.
 * Serialize stores the id as a "questId" XML attribute and DeSerialize reads it back, each after
 * the base class has handled its own part.
 */
namespace HarborMaster {
using System.Collections.Generic;
using Dralavia.Xml;

[NodeOutputContactAttribute("Completed", typeof(CBoolContact))]
[NodeEditorAttribute("Is Quest Completed", "Quest/")]
public class CQuestIsQuestCompletedNode : CQuestNode
{
	//-------------------------------------------------------------------------
	// Public
	//-------------------------------------------------------------------------
    public int QuestId { get { return questId; } set { questId = value; } }

    //-------------------------------------------------------------------------
	// Interface
	//-------------------------------------------------------------------------

	public override void Initialize(int id,string name) 
	{
		base.Initialize(id,name);
	}
	
	//-------------------------------------------------------------------------
	public override void Update() 
	{
		// The base update runs first, so the output below is set after the shared node logic for
		// this frame.
		base.Update();
		
		var completedContact = GetOutput("Completed") as CGenericNodeContactValue<bool>;
		completedContact.Value = CQuestManager.Instance.IsQuestCompleted( questId );
	}
	
	//-------------------------------------------------------------------------
	public override void Serialize(XmlNode myNode,Dictionary<CNodeContact,XmlElement> serializedContacts,bool useReflection)
	{
		base.Serialize(myNode,serializedContacts,useReflection);
		XmlHelper.AddAttribute(myNode,"questId",questId.ToString());
	}
	
	//-------------------------------------------------------------------------
	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
        // The key must match the "questId" attribute that Serialize writes, or the id is not
        // restored when the graph is loaded.
        XmlHelper.ParseInt(myNode, "questId", out questId);
	}
	
	//-------------------------------------------------------------------------
	// Protected/Private
	//-------------------------------------------------------------------------
	// Private:

	private int questId;
}
}
