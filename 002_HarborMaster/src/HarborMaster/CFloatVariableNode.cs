/*
 * Float version of the generic variable node. Loading a node definition sets both the initial and
 * the current value, while loading a save game restores only the current value.
 */
using Dralavia.Xml;

namespace HarborMaster
{
	[NodeEditorAttribute ("Float Variable", "Variables/Float/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CFloatVariableNode : CGenericVariableNode<float> 
	{
		public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
		{
			base.DeSerializeFromSaveGame (serialized);
			// The current value is read from key "v", after the base class has restored its own
			// fields.
			m_Value = serialized ["v"].AsFloat;
		}

		public override void DeSerialize(XmlNode myNode) {
			base.DeSerialize (myNode);
			XmlHelper.ParseFloat (myNode, "initialValue", out m_InitialValue);
			m_Value = m_InitialValue;
		}
	}
}
