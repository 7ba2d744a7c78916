/*
 * Binds an inventory id to its item description; both are set once in the constructor and have
 * private setters, so an item cannot change after it is created.
 */
namespace HarborMaster
{
    public class CInventoryItem 
    {
        private int m_inventoryID;
        private CInventoryItemDescription m_description;

        //-------------------------------------------------------- 

        public CInventoryItem(int id, CInventoryItemDescription desc)
        {
            InventoryID = id;
            // The description is not null-checked here; AddItem only constructs an item once a
            // description lookup has succeeded.
            Description = desc;
        }

        //-------------------------------------------------------- 

        public int InventoryID
        {
            get { return m_inventoryID; }
            private set { m_inventoryID = value; }
        }

        //-------------------------------------------------------- 

        public CInventoryItemDescription Description
        {
            get { return m_description; }
            private set { m_description = value; }
        }

        //-------------------------------------------------------- 

    }
}
