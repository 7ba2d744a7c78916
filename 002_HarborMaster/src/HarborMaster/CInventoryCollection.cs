/*
 * Holds one item collection's id, the localization ids for its title and description, and an
 * optional reward resource table, all filled from an XML node by FromXmlNode.
 */
using Dralavia.Xml;

namespace HarborMaster
{
    public class CInventoryCollection 
    {
        private int m_collectionId;

        // locaId for the collection name
        private int m_titleLocaId;

        // locaId for the collection description
        private int m_descriptionLocaId;

        // resources for reward
        private CResourceTable m_reward;

        //-------------------------------------------------------- 

        public int CollectionId
        {
            get { return m_collectionId; }
            set { m_collectionId = value; }
        }

        //-------------------------------------------------------- 

        public int TitleLocaId
        {
            get { return m_titleLocaId; }
            set { m_titleLocaId = value; }
        }

        //-------------------------------------------------------- 

        public int DescriptionLocaId
        {
            get { return m_descriptionLocaId; }
            set { m_descriptionLocaId = value; }
        }

        //-------------------------------------------------------- 

        public CResourceTable Reward
        {
            // Read-only; it stays null unless FromXmlNode found a reward child node.
            get { return m_reward; }
        }

        //-------------------------------------------------------- 

        public void FromXmlNode(XmlNode myNode)
        {
            XmlHelper.ParseInt(myNode, "id", out m_collectionId);
            XmlHelper.ParseInt(myNode, "titleLocaId", out m_titleLocaId);
            XmlHelper.ParseInt(myNode, "descLocaId", out m_descriptionLocaId);

            // Without a reward child, m_reward keeps its previous value, which is null on a new
            // instance, so callers of Reward must handle null.
            XmlNode nodeResource = myNode.ChildNodes.GetNamedItem("reward");
            if (nodeResource != null)
            {
                m_reward = new CResourceTable(nodeResource);
            }
        }
    }
}
