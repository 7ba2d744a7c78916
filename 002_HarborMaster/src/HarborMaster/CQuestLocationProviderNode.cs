/*
 * Supplies a fixed world location to the quest graph. Update writes the stored location, cast to
 * int, onto the "Location" output. Serialize and DeSerialize keep the location in the node's XML
 * as the enum member's name.
 */
using System.Collections.Generic;
using Dralavia.Xml;
using EnumExtensions;

namespace HarborMaster
{
    [NodeEditor("Location", "Value Provider/")]
    [NodeOutputContact("Location", typeof(CIntContact))]
    public class CQuestLocationProviderNode : CQuestNode
    {
        private CRTypes.EWorldLocation m_Location;
        public CRTypes.EWorldLocation Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);

            XmlAttribute locattr = new XmlAttribute(myNode);
            locattr.Name = "location";
            // The member name is written, not its number, so renaming an enum member stops older
            // data from reading back while reordering members does not.
            locattr.InnerText = Location.ToString();
            myNode.AddAttribute(locattr);
        }

        public override void Update()
        {
            base.Update();
            CGenericNodeContactValue<int> outputLocation = GetOutput("Location") as CGenericNodeContactValue<int>;
            if (outputLocation != null)
            {
                outputLocation.Value = (int)m_Location;
            }
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

            string loc;
            if (XmlHelper.ParseString(myNode, "location", out loc))
            {
                Location = EnumExtensions.CEnumExtensions.ToEnum<CRTypes.EWorldLocation>(loc);
            }
            else
            {
                // A node saved without the attribute loads as NONE rather than keeping its
                // previous value.
                Location = CRTypes.EWorldLocation.NONE;
            }
        }
    }
}
