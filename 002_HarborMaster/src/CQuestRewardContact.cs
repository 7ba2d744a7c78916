/*
 * Defines an int contact whose Value is the base amount of a reward resource. The contact also
 * carries the resource type, a random spread fraction and a drop chance. GetTableRow turns these
 * into a resource table row whose amount range is centred on Value. All three settings are saved
 * as XML attributes. When loading, a missing resource type leaves the current one in place, and a
 * missing or unparsable chance becomes 1.
 */
using UnityEngine;
using Dralavia.Xml;
using Dralavia.Utils;
using EnumExtensions;
using HarborMaster;


    [ContactFactory("Quest Reward Contact")]
    public class CQuestRewardContact : CGenericNodeContactValue<int>
    {
        private CRTypes.EResourceType mResourceType;
        private float mPercentageRandom;

        /// <summary>
        /// 1 is the default chance when nothing else is set.
        /// </summary>
        private float mChance = 1f;

        public CQuestRewardContact() : base ()
        { }

        public float Chance
        {
            get { return mChance; }
            set { mChance = value; }
        }

        public float PercentageRandom
        {
            get { return mPercentageRandom; }
            set { mPercentageRandom = value; }
        }

        public CRTypes.EResourceType ResourceType
        {
            get { return mResourceType; }
            set { mResourceType = value; }
        }

        public override void Serialize(XmlNode myNode)
        {
            base.Serialize(myNode);
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "resourceType", mResourceType.ToString());
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "percentageRandom", mPercentageRandom.ToString());
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "chance", mChance.ToString());
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);
            string tempResourceType;
            if (Dralavia.Xml.XmlHelper.ParseString(myNode, "resourceType", out tempResourceType))
            {
                // The type changes only when the attribute is present; otherwise the current type
                // is kept.
                ResourceType = tempResourceType.ToEnum<CRTypes.EResourceType>();
            }
            Dralavia.Xml.XmlHelper.ParseFloat(myNode, "percentageRandom", out mPercentageRandom);
            if (!Dralavia.Xml.XmlHelper.ParseFloat(myNode, "chance", out mChance))
                mChance = 1f;
        }

        public CResourceTable.CTableRow GetTableRow()
        {
            // The spread is Value times the fraction, truncated to an int. Value 100 with 0.2
            // gives 20 and a range of 80 to 120. Value 10 with 0.25 gives 2.5, truncated to 2, and
            // a range of 8 to 12.
            int randomRange = (int)(Value * mPercentageRandom);
            IntRange temRandomIntRange = new IntRange(Value - randomRange, Value + randomRange);

            CResourceTable.CTableRow tempTableRow = new CResourceTable.CTableRow(mResourceType, temRandomIntRange);
            // The chance is copied onto the row separately from the range.
            tempTableRow.chance = mChance;

            return tempTableRow;
        }
    }
