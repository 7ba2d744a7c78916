/*
 * A value-provider node that exposes the inventory state of one item id. It has a boolean "Has
 * Item" output and an integer "Count" output, and Update refreshes both from the inventory
 * manager. The item id is saved and restored as an "itemId" XML attribute by Serialize and
 * DeSerialize.
 */
namespace HarborMaster {
using System.Collections.Generic;
using Dralavia.Xml;

[NodeOutputContactAttribute("Has Item", typeof(CBoolContact))]
[NodeOutputContactAttribute("Count", typeof(CIntContact))]
[NodeEditorAttribute("Item Provider", "Value Provider/")]
public class CQuestItemProviderNode : CQuestNode
{
	//-------------------------------------------------------------------------
	// Public
	//-------------------------------------------------------------------------
    public int ItemId { get { return itemId; } set { itemId = value; } }


    //-------------------------------------------------------------------------
	// Interface
	//-------------------------------------------------------------------------

	//-------------------------------------------------------------------------
	public override void Update() 
	{
		base.Update();
		
		var outHasItem = GetOutput("Has Item") as CGenericNodeContactValue<bool>;
        // The cast gives null when the contact is missing or holds another value type, so each
        // output is written only if present. A node without one output still updates the other.
        if( outHasItem != null )
            outHasItem.Value = CInventoryManager.Instance.Inventory.HasItem(itemId);

		var outCount = GetOutput("Count") as CGenericNodeContactValue<int>;
		if (outCount != null )
            outCount.Value = CInventoryManager.Instance.Inventory.GetItemCount(itemId);
    }
	
	//-------------------------------------------------------------------------
	public override void Serialize(XmlNode myNode,Dictionary<CNodeContact,XmlElement> serializedContacts,bool useReflection)
	{
		base.Serialize(myNode,serializedContacts,useReflection);
		XmlHelper.AddAttribute(myNode,"itemId",itemId.ToString());
	}
	
	//-------------------------------------------------------------------------
	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
        // The key has to match the "itemId" attribute that Serialize writes.
        XmlHelper.ParseInt(myNode, "itemId", out itemId);
	}
	
	//-------------------------------------------------------------------------
	// Protected/Private
	//-------------------------------------------------------------------------
	// Private:

	private int itemId;
}
}
