/*
 * Counts the ships known to the entity manager that pass a set of filters, and publishes the
 * number on the Count output. Every Update call recounts from zero by visiting each ship index, so
 * the value always reflects the current ship list rather than a running total. A ship is counted
 * when it passes the optional id filter and belongs to at least one enabled ownership category. It
 * must also pass the optional size and type bit filters. All filter settings round-trip through
 * XML attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.Xml;
using HarborMaster;

 [NodeEditor("Ship Count", "Value Provider/")]
    [NodeOutputContact("Count", typeof(CIntContact))]
	public class CQuestShipCountNode : CQuestNode
	{
      

        /// <summary>
        /// Reset at the start of every Update and incremented by CountShip, so it is only
        /// meaningful right after an Update.
        /// </summary>
        private int mShipCount = 0;

        private bool mCountOwnShips = true;
        private bool mCountAIShips = false;
        private bool mCountQuestShips = false;

        /// <summary>
        /// When false, ShipId is ignored.
        /// </summary>
        private bool mFilterId = false;
        private CRTypes.EShipSize mSizeFilter;

        private bool mFilterShipSize = false;
        private CRTypes.EShipType mTypeFilter;

        private bool mFilterShipType = false;
        
        /// <summary>
        /// Compared against each ship's description container id when FilterId is on.
        /// </summary>
        private int mShipId = 0;

        public CQuestShipCountNode() : base() { }
        


        public int ShipId
        {
            get { return mShipId; }
            set { mShipId = value; }
        }

        public bool CountOwnShips
        {
            get { return mCountOwnShips; }
            set { mCountOwnShips = value; }
        }

        public bool CountAIShips
        {
            get { return mCountAIShips; }
            set { mCountAIShips = value; }
        }

        public bool CountQuestShips
        {
            get { return mCountQuestShips; }
            set { mCountQuestShips = value; }
        }

        public bool FilterId
        {
            get { return mFilterId; }
            set { mFilterId = value; }
        }

        public CRTypes.EShipSize ShipSize
        {
            get { return mSizeFilter; }
            set { mSizeFilter = value; }
        }

        public bool FilterShipSize
        {
            get { return mFilterShipSize; }
            set { mFilterShipSize = value; }
        }

        public CRTypes.EShipType ShipType
        {
            get { return mTypeFilter; }
            set { mTypeFilter = value; }
        }

        public bool FilterShipType
        {
            get { return mFilterShipType; }
            set { mFilterShipType = value; }
        }
       

        public override void Update()
        {
            base.Update();
            mShipCount = 0;

            // GetNumShips is re-read on every iteration, and GetShip is called for each index from
            // 0 up to that count.
            for (int i = 0; i < CEntityManager.Instance.GetNumShips(); ++i)
            {
                CountShip(CEntityManager.Instance.GetShip(i));
            }

            CGenericNodeContactValue<int> countContact = GetOutput("Count") as CGenericNodeContactValue<int>;

            if (countContact != null) countContact.Value = mShipCount;
            
		}
        
        void CountShip(CEntityShip ship)
        {
            // With the id filter on, only ships whose description container id equals ShipId can
            // be counted.
            if (mFilterId && ship.DescriptionContainer.Id != ShipId)
                return;
            // The three categories do not overlap. Own means local-player and non-quest, AI means
            // not local-player and non-quest, and quest ships are counted by the quest flag alone,
            // whoever owns them. With only CountOwnShips enabled, a quest ship owned by the local
            // player is not counted. With all three disabled, nothing is counted.
            if (!(mCountOwnShips && ship.IsOwnerLocalPlayer() && !ship.IsQuestShip()) &&
                !(mCountAIShips && !ship.IsOwnerLocalPlayer() && !ship.IsQuestShip()) &&
                !(mCountQuestShips && ship.IsQuestShip()))
                return;
            // The size test is a bitwise AND. A filter combining several size flags accepts a ship
            // that shares any one of them, and a filter of 0 rejects every ship.
            if (mFilterShipSize && (ship.shipSize & mSizeFilter) == 0)
                return;
            // The type filter works the same way, so a ship must share at least one flag with
            // mTypeFilter.
            if (mFilterShipType && (ship.shipType & mTypeFilter) == 0)
                return;

            mShipCount++;

        }

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);


            // shipId is written through the node's own AddAttribute with an XmlAttribute, while
            // the other settings use the helper. Both produce attributes that DeSerialize reads by
            // name.
            myNode.AddAttribute(new XmlAttribute(myNode) { Name = "shipId", InnerText = ShipId.ToString() });
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterId", mFilterId.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "countOwnShips", mCountOwnShips.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "countAIShips", mCountAIShips.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "countQuestShips", mCountQuestShips.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterShipSize", mFilterShipSize.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "shipSize", mSizeFilter.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterShipType", mFilterShipType.ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "shipType", mTypeFilter.ToString());
		
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize (myNode);

            int shipId;
            // ShipId is overwritten only when the attribute parses; otherwise the current id is
            // kept.
            if (Dralavia.Xml.XmlHelper.ParseInt(myNode, "shipId", out shipId))
                ShipId = shipId;

            Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterId", out mFilterId);
			Dralavia.Xml.XmlHelper.ParseBool(myNode, "countOwnShips", out mCountOwnShips);
			Dralavia.Xml.XmlHelper.ParseBool(myNode, "countAIShips", out mCountAIShips);
			Dralavia.Xml.XmlHelper.ParseBool(myNode, "countQuestShips", out mCountQuestShips);

			Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterShipSize", out mFilterShipSize);
			Dralavia.Xml.XmlHelper.ParseEnum<CRTypes.EShipSize>(myNode, "shipSize", out mSizeFilter);

			Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterShipType", out mFilterShipType);
			Dralavia.Xml.XmlHelper.ParseEnum<CRTypes.EShipType>(myNode, "shipType", out mTypeFilter);
		}
	}
