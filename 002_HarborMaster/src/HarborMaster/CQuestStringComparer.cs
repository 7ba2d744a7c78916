/*
 * Compares two string inputs for equality or inequality, as selected by OperatorType, and writes
 * the bool result to its Value output. The operator is stored in XML as the enum name under
 * "operatorType" and read back on load.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using EnumExtensions;

namespace HarborMaster
{
    // Compares two strings and returns the result
    [NodeEditor( "String Comparer", "Logic/" )]
    [NodeInputContact( "Input A", typeof( CStringContact ) )]
    [NodeInputContact( "Input B", typeof( CStringContact ) )]
    [NodeOutputContact( "Value", typeof( CBoolContact ) )]
    public class CQuestStringComparer : CQuestNode
    {
        public enum CompareType
        {
            Equal			= 0,
            NotEqual		= 1
        }

        /// <summary>
        /// Equal is the default, and it stays in place when the attribute is missing because
        /// DeSerialize returns early.
        /// </summary>
        private CompareType m_CompareType = CompareType.Equal;

        public override void Serialize( Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, Boolean useReflection )
        {
            base.Serialize(myNode, serializedContacts, useReflection);

            var numAttribute = new Dralavia.Xml.XmlAttribute( myNode );
            numAttribute.Name = "operatorType";
            // Written by name, so renaming a CompareType member makes older graphs fail to map
            // back to it.
            numAttribute.InnerText = OperatorType.ToString();

            myNode.AddAttribute( numAttribute );
        }

        public override void DeSerialize (XmlNode myNode)
        {
            base.DeSerialize (myNode);

            String outs;
            if( !XmlHelper.ParseString( myNode, "operatorType", out outs ) )
                return;

            OperatorType = outs.ToEnum<CQuestStringComparer.CompareType>();
        }

        public override void Update()
        {
            base.Update();

            var s1 = GetInput( "Input A" ) as CGenericNodeContactValue<string>;
            // A missing or wrongly typed contact logs a warning and returns before the output is
            // written. In that case Value keeps whatever it held from earlier updates.
            if( s1 == null )
            {
                CDralaviaDebug.LogWarning("CQuestCompare node is missing proper 'Input A'!");
                return;
            }

            var s2 = GetInput( "Input B" ) as CGenericNodeContactValue<string>;
            if( s2 == null )
            {
                CDralaviaDebug.LogWarning("CQuestCompare node is missing proper 'Input B'!");
                return;
            }

            var res = GetOutput( "Value" ) as CGenericNodeContactValue<bool>;
            if( res == null )
            {
                CDralaviaDebug.LogWarning("CQuestCompare node is missing proper 'Value'!");
                return;
            }

            var result = false;

            // The C# string == operator compares contents ordinally and case-sensitively, and two
            // null values count as equal. Example: "Pier" and "pier" give false for Equal and true
            // for NotEqual.
            switch (OperatorType)
            {
                case  CompareType.Equal:
                    result = (s1.Value == s2.Value);
                    break;
                case  CompareType.NotEqual:
                    result = (s1.Value != s2.Value);
                    break;
            }

            res.Value = result;

        }


        public CompareType OperatorType { get { return m_CompareType; } set { m_CompareType = value; } }
    }
}
