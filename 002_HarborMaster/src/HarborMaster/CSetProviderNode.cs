/*
 * Quest node that outputs whether the player owns every item of the collection whose id arrives on
 * its input. It reads the collection from CInventoryManager and checks each item against the
 * inventory on every Update.
 */
using System.Collections.Generic;


namespace HarborMaster
{
	[NodeInputContact("Collection Id", typeof(CIntContact))]	
	[NodeOutputContact("Has Collection", typeof(CBoolContact))]
	[NodeEditor("Set Provider Node", "Value Provider/")]
	public class CSetProviderNode : CQuestNode
	{
		public override void Update()
		{
			base.Update();
			CIntContact collectionIdContact = GetInput("Collection Id") as CIntContact;

			// Starting at true means a collection with no items reports true.
			bool bHadAll = true;
			List<CInventoryItemDescription> collection = CInventoryManager.Instance.GetItemsForCollection(collectionIdContact.Value);
			foreach (CInventoryItemDescription item in collection)
			{
				// Stops at the first missing item, since one gap already makes the result false.
				if (!CInventoryManager.Instance.Inventory.HasItem(item.Id))
				{
					bHadAll = false;
					break;
				}
			}

			CBoolContact outContact = GetOutput("Has Collection") as CBoolContact;
			outContact.Value = bHadAll;
		}
	}
}
