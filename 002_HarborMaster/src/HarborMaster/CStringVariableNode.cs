/*
 * Quest variable node holding a string. Its value comes either from the XML "initialValue"
 * attribute or from key "v" of a save game.
 */
namespace HarborMaster
{
	using Dralavia.Xml;
	using UnityEngine;

	[NodeEditor("String Variable", "Variables/String/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CStringVariableNode : CGenericVariableNode<string>
	{
		/// <summary>
		/// Desereializes the string variables value from savegame.
		/// </summary>
		/// <param name="serialized">Serialized variable node</param>
		public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
		{
			base.DeSerializeFromSaveGame(serialized);

			// Runs after the base load, so the saved "v" replaces whatever the base set.
			m_Value = serialized["v"].Value;
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);

			XmlHelper.ParseString(myNode, "initialValue", out m_InitialValue);
			// A freshly loaded node starts with its value equal to the initial value.
			m_Value = m_InitialValue;
		}
	}
}
