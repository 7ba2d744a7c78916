using Dralavia.Xml;

namespace HarborMaster
{
    /// <summary>
    /// Node used to store and provide access to an int variable.
    /// </summary>
    [
        NodeEditor("Int Variable", "Variables/Int/", IsTriggerNode = true, CreateOutputExecutionNode=false)
    ]
    public class CIntVariableNode : CGenericVariableNode<int>
    {
        #region Save game

        public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
        {
	        base.DeSerializeFromSaveGame(serialized);
        
	        // This overwrites the value set by the base. The save game stores the current count
	        // under key "v".
	        m_Value = serialized["v"].AsInt;             
        }
        #endregion

        /// <summary>
        /// deseriealize a xml node for int variables including the initial value
        /// </summary>
        /// <param name="myNode"></param>
        public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
        {
            base.DeSerialize(myNode);
            // The initial value is kept separately, so a reset can return to it after the value
            // changes.
            XmlHelper.ParseInt(myNode, "initialValue", out m_InitialValue);

            // A freshly loaded node starts at its initial value until a save game overrides it.
            m_Value = m_InitialValue;
        }
    }        
}
