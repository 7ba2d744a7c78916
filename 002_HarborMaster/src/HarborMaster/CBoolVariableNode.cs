/*
 * Bool quest variable. When loaded from XML, its value comes from the initialValue attribute. When
 * restored from a save game, it comes from the "v" entry.
 */
using Dralavia.Xml;

namespace HarborMaster
{
    /// <summary>
    /// Represents a simple bool type variable.
    /// </summary>
    [NodeEditorAttribute("Bool Variable", "Variables/Bool/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
    public class CBoolVariableNode : CGenericVariableNode<bool>
    {
        public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
        {
            base.DeSerializeFromSaveGame(serialized);
            m_Value = serialized["v"].AsBool;
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

            XmlHelper.ParseBool(myNode, "initialValue", out m_InitialValue);
            // The current value starts equal to the initial value and stays so until a save game
            // overrides it.
            m_Value = m_InitialValue;
        }
    }
}
