/*
 * Pairs an inventory item with a mutable stack count; CInventory creates, updates and removes
 * these entries, and the count is not range-checked here.
 */
namespace HarborMaster
{
    public class CInventoryEntry
    {
        private CInventoryItem m_item;
        private int m_count;

        //-------------------------------------------------------- 

        public CInventoryItem ItemType
        {
            get { return m_item; }
            set { m_item = value; }
        }

        //-------------------------------------------------------- 

        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }

        //-------------------------------------------------------- 

        public CSerializedInventoryEntry Serialize()
        {
            CSerializedInventoryEntry s = new CSerializedInventoryEntry();
            s.itemId = ItemType.InventoryID;
            s.count = Count;

            return s;
        }

        //-------------------------------------------------------- 
    }
}
