/*
 * Quest node that owns a named variable and a flag saying whether it goes into save games. Both
 * are written to and read from XML attributes, and a newly created node picks a free default name.
 */
using System;
using System.Collections.Generic;

using Dralavia.Xml;

namespace HarborMaster
{
	/************************************************************
	 * Variable Node
	 */
	abstract public class CVariableNode : CQuestNode
	{
		private bool mSerializeToSaveGame;
		private string mVariableName;
		
		abstract public Type VariableType { get; }
		
		public bool SerializeToSaveGame
		{
			get { return mSerializeToSaveGame; }
			set { mSerializeToSaveGame = value; }
		}
		
		public string VariableName
		{
			get { return mVariableName; }
			set { mVariableName = value; }
		}
		
		override public void OnCreation()
		{
			base.OnCreation();
			
			// generate a good unique name
			List<CVariableNode> nodes = ParentContainer.NodeContainer.GetNodes<CVariableNode>();

			int index = 0;
			string baseName = "Variable";
			bool bRepeat = false;
			// Restarts the scan after every clash, so node order does not matter. With Variable00
			// and Variable01 present, index climbs 0, 1, 2 and yields Variable02. Past 99 the
			// format gives three digits, e.g. Variable100.
			do
			{
				bRepeat = false;
				foreach(CVariableNode node in nodes)
				{
					// found one match - abort!
					if( node.VariableName == baseName + index.ToString("00"))
					{
						bRepeat = true;
						++index;
						break;
					}
				}
			} while(bRepeat);
			
			
			VariableName = baseName + index.ToString("00");
		}
		
		override public void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "serializeToSaveGame", mSerializeToSaveGame.ToString());
			XmlHelper.AddAttribute(myNode, "variableName", mVariableName.ToString());
		}
		
		override public void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			// These attribute names must match the ones written by Serialize above.
			XmlHelper.ParseBool(myNode, "serializeToSaveGame", out mSerializeToSaveGame);
			XmlHelper.ParseString(myNode, "variableName", out mVariableName);
		}
	}
}
