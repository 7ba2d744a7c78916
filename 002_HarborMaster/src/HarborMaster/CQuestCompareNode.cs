/*
 * Compares two int graph inputs with the operator held in OperatorType and writes the bool result
 * to the Value output on each Update. The operator is stored in the node's XML as the enum member
 * name under "operatorType" and is parsed back by name on load. If either input or the output is
 * not wired with the expected type, Update logs a warning and leaves the output untouched.
 */
using System.Collections;
using System.Collections.Generic;
using Dralavia.Xml;
using EnumExtensions;

namespace HarborMaster
{
	[NodeEditor("Comparer", "Logic/")]
	[NodeInputContact("Input A",typeof(CIntContact))]
	[NodeInputContact("Input B",typeof(CIntContact))]
	[NodeOutputContact("Value",typeof(CBoolContact))]
	public class CQuestCompareNode : CQuestNode
	{
		/// <summary>
		/// Members are written to XML by name with ToString and read back by name, so renaming a
		/// member changes what existing XML must contain.
		/// </summary>
		public enum CompareType
		{
			Equal,
			NotEqual,
			Greater,
			GreaterEqual,
			Less,
			LessEqual
		}
		
		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact,Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlAttribute operatorType = new XmlAttribute(myNode);
			operatorType.Name ="operatorType";
			operatorType.InnerText = this.OperatorType.ToString();
			myNode.AddAttribute(operatorType);
		}
		
		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			string strEnum;
		
			// When the attribute is absent, the operator keeps the field default, which is Equal,
			// the first enum member.
			if (XmlHelper.ParseString(myNode, "operatorType", out strEnum))
			{
				OperatorType = CEnumExtensions.ToEnum<CompareType>(strEnum);
			}
		}
		
		public override void Update()
		{
			base.Update();
			
			CGenericNodeContactValue<int> NodeA = GetInput("Input A") as CGenericNodeContactValue<int>;
			if (NodeA == null)
			{
				CDralaviaDebug.LogWarning("CQuestCompare node is missing proper 'Input A'!");
				return;
			}
			
			CGenericNodeContactValue<int> NodeB = GetInput("Input B") as CGenericNodeContactValue<int>;
			if (NodeB == null)
			{
				CDralaviaDebug.LogWarning("CQuestCompare node is missing proper 'Input B'!");
				return;
			}
			
			CGenericNodeContactValue<bool> outputValue = GetOutput("Value") as CGenericNodeContactValue<bool>;
			if (outputValue == null)
			{
				CDralaviaDebug.LogWarning("CQuestCompare node is missing proper 'Value'!");
				return;
			}
			
			bool outputValue_bool = false;
			// For example, A = 3 and B = 5 gives true with Less and false with GreaterEqual.
			switch(OperatorType)
			{
			case CompareType.Equal: 
				outputValue_bool = NodeA.Value == NodeB.Value; 
				break; 
			case CompareType.NotEqual: 
				outputValue_bool = NodeA.Value != NodeB.Value; 
				break; 
			case CompareType.Greater: 
				outputValue_bool = NodeA.Value > NodeB.Value; 
				break; 
			case CompareType.GreaterEqual: 
				outputValue_bool = NodeA.Value >= NodeB.Value; 
				break; 
			case CompareType.Less: 
				outputValue_bool = NodeA.Value < NodeB.Value; 
				break; 
			case CompareType.LessEqual: 
				outputValue_bool = NodeA.Value <= NodeB.Value; 
				break; 
			}
			outputValue.Value = outputValue_bool;
		}
		
		private CompareType m_OperatorType;
		public CompareType OperatorType
		{
			get { return this.m_OperatorType; }
			set { this.m_OperatorType = value; }
		}
	}
}
