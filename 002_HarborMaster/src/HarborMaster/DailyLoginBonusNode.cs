using Dralavia.Xml;

namespace HarborMaster
{
	//
	// Data Structure keeping the result of the IsDailyLoginBonusAvailable() NODE CALL
	//
	public class CDailyLoginBonusData
	{		
		// set the current level we are in
		public int currentBonusLevel = -1;
		// true when any bonus is available
		public bool bonusAvailable = false;
		// number of omitted days, reset to 0 at end of bonusAvailable and ingame call of CDailyLoginBonusNode
		public int numDaysOmitted = 0;
	};
	
	/// <summary>
	/// One level of the daily login bonus, read from an XML node.
	/// </summary>
	public class CDailyLoginBonusLevelDescription
    {
		// grid level 
		public int level = 0;
		public int locaId;
        // reward of this level
        public CResourceTable resourceReward;
        
		public CDailyLoginBonusLevelDescription(XmlNode _Node)
        {
            Init(_Node);
        }
        
        private void Init(XmlNode node)
        {
            XmlAttributeCollection attributeCollection = node.Attributes;

            XmlNode attributeNode = attributeCollection.GetNamedItemSafe("idx");
            // The idx and locaId attributes must parse as ints, or int.Parse throws.
            level = int.Parse(attributeNode.Text);
			attributeNode = attributeCollection.GetNamedItemSafe("locaId");
            locaId = int.Parse(attributeNode.Text);
            XmlNode rewardNode = node.ChildNodes.GetNamedItem("reward");
            // The reward is optional; without a reward child, resourceReward stays null.
            if (rewardNode != null)
            {
                resourceReward = new CResourceTable(rewardNode);
            }
        }
	};
}
