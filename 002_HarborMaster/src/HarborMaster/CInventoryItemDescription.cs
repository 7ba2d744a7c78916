/*
 * Holds the static data of one item type read from an XML node: name, optional sprite name,
 * localization ids, its own id and the id of the collection it belongs to. The collection object
 * is not stored but fetched from CInventoryManager on every access to Collection.
 */
using Dralavia.Xml;

namespace HarborMaster
{
    public class CInventoryItemDescription
    {
        private string m_name;
        private int m_titleLocaId;
        private int m_descriptionLocaId;
        private int m_id;
        private int m_collectionId;
        private string m_spriteName;
    
        //-------------------------------------------------------- 
        public string Name
        {
            get { return m_name; }
        }

        //-------------------------------------------------------- 

        public int TitleLocaId
        {
            get { return m_titleLocaId; }
        }

        //-------------------------------------------------------- 

        public int DescriptionLocaId
        {
            get { return m_descriptionLocaId; }
        }

        //-------------------------------------------------------- 

        public int Id
        {
            get { return m_id; }
        }

        //-------------------------------------------------------- 

        public int CollectionId
        {
            get { return m_collectionId; }
        }

        //-------------------------------------------------------- 

        public CInventoryCollection Collection
        {
            // Resolved on each call, so it reflects whatever the manager holds at that moment and
            // needs CInventoryManager.Instance to be set.
            get { return CInventoryManager.Instance.GetCollection(m_collectionId); }
        }

        //-------------------------------------------------------- 

        public string Spritename
        {
            get { return m_spriteName; }
        }

        //-------------------------------------------------------- 

        public void FromXmlNode(XmlNode node)
        {
            XmlHelper.ParseString(node, "name", out m_name);
            XmlHelper.ParseString(node, "spriteName", out m_spriteName); // optional
            XmlHelper.ParseInt(node, "titleLocaId", out m_titleLocaId);
            XmlHelper.ParseInt(node, "descLocaId", out m_descriptionLocaId);
            // m_id comes from the XML node itself and is not compared with the id under which
            // CInventory stores the item.
            XmlHelper.ParseInt(node, "id", out m_id);
            XmlHelper.ParseInt(node, "collectionId", out m_collectionId);           
        }
    }
}
