/*
 * Quest node that refers to a variable node by name. Only the name is saved in XML, and the node
 * itself is resolved lazily from the parent container.
 */
using System;
using System.Collections.Generic;

using Dralavia.Xml;

namespace HarborMaster
{
	abstract public class CVariableModifierBaseNode : CQuestNode
	{
		private string mVariableName;
		private CVariableNode mVariable;
		
		abstract public Type VariableType { get; }
		
		public string VariableName
		{
			get { return mVariableName; }
			set {
				mVariableName = value;
				// Dropping the cached node makes the next Variable read look up the new name.
				mVariable = null;
			}
		}
		
		
		public CVariableNode Variable
		{
			get {
				// The first node whose name matches wins; with no match the result is null and the
				// search repeats on every read.
				if (mVariable == null) {
					List<CVariableNode> nodes = ParentContainer.NodeContainer.GetNodes<CVariableNode>();
					foreach( CVariableNode node in nodes )
					{
						if(node.VariableName == mVariableName)
						{
							mVariable = node;
							break;
						}
					}
				}
				return mVariable;
			}
		}
		
		override public void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "variableName", mVariableName ?? string.Empty);
		}
		
		override public void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseString(myNode, "variableName", out mVariableName);
		}
	}
}
