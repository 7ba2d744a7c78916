using System;

namespace HarborMaster
{
    /// <summary>
    /// Node used to increment or decrement an int variable.
    /// </summary>
    [
        NodeOutputContact("OnIncrement", typeof(CExecContact)),
        NodeOutputContact("OnDecrement", typeof(CExecContact)),
        NodeOutputContact("Value", typeof(CIntContact)),
        NodeOutputContact("OnReset", typeof(CExecContact)),
        NodeInputContact("Increment", typeof(CExecContact)),
        NodeInputContact("Decrement", typeof(CExecContact)),
        NodeInputContact("Reset", typeof(CExecContact)),
        NodeEditor("Int Counter", "Variables/Int/", IsTriggerNode = true)
    ]
    public class CIntVariableCounterNode : CVariableModifierBaseNode    
    {
        /// <summary>
        /// Input contact to trigger an increment.
        /// </summary>
        private CExecContact m_incrementInput;

        /// <summary>
        /// Input contact to trigger a decrement.
        /// </summary>
        private CExecContact m_decrementInput;

        /// <summary>
        /// Input contact to trigger a reset.
        /// </summary>
        private CExecContact m_resetInput;
            
        /// <summary>
        /// Output contact to trigger if an increment occurs.
        /// </summary>
        private CExecContact m_incrementOutput;

        /// <summary>
        /// Output contact to trigger if a decrement occurs.
        /// </summary>
        private CExecContact m_decrementOutput;

        /// <summary>
        /// Output contact to trigger if a reset occurs.
        /// </summary>
        private CExecContact m_resetOutput;

        //--------------------------------------------------------

        /// <summary>
        /// initialize the quest node
        /// </summary>
        public override void Initialize(int id, string name)
        {
 	         // The base call has to run first, because GetInput and GetOutput look up contacts
 	         // that the node's attributes declare.
 	         base.Initialize(id, name);
             m_incrementInput = GetInput("Increment") as CExecContact;
             // Each input is bound once here. Calling Initialize a second time would attach the
             // handler again, so the action would run twice per trigger.
             m_incrementInput.OnExec += new Action(OnIncrement);

             m_decrementInput = GetInput("Decrement") as CExecContact;
             m_decrementInput.OnExec += new Action(OnDecrement);

             m_resetInput = GetInput("Reset") as CExecContact;
             m_resetInput.OnExec += new Action(OnReset);

             m_incrementOutput = GetOutput("OnIncrement") as CExecContact;
             m_decrementOutput = GetOutput("OnDecrement") as CExecContact;
             m_resetOutput = GetOutput("OnReset") as CExecContact;
        }

        //-------------------------------------------------------- 

        /// <summary>
        /// update the output contact with the current variable value
        /// </summary>
        private void UpdateOutput()
        {
            // The "Value" output is looked up by name on every call. It has to match the
            // NodeOutputContact attribute on the class.
            CGenericNodeContactValue<int> contactValue = GetOutput("Value") as CGenericNodeContactValue<int>;
            contactValue.Value = (Variable as CIntVariableNode).Value;
        }

        //-------------------------------------------------------- 

        /// <summary>
        /// trigger an increment of the counter value
        /// </summary>
        private void OnIncrement()
        {
            CIntVariableNode varNode = Variable as CIntVariableNode;
            // There is no bounds check, so int.MaxValue + 1 wraps to int.MinValue in unchecked
            // context.
            varNode.Value = varNode.Value + 1;

            // The output is refreshed before Execute, so downstream nodes reading "Value" see the
            // new count.
            UpdateOutput();

            m_incrementOutput.Execute();
        }

        //-------------------------------------------------------- 

        /// <summary>
        /// trigger a decrement of the counter value
        /// </summary>
        private void OnDecrement()
        {
            CIntVariableNode varNode = Variable as CIntVariableNode;
            // There is no lower bound here, so the counter can go negative, e.g. 0 becomes -1.
            varNode.Value = varNode.Value - 1;

            UpdateOutput();

            m_decrementOutput.Execute();
        }

        //-------------------------------------------------------- 

        public override void Update()
        {
 	         base.Update();

             // This also refreshes the output every frame, so the value stays current when the
             // variable is changed by other nodes.
             UpdateOutput();
        }

        //-------------------------------------------------------- 

        /// <summary>
        /// reset the counter to it's initial value
        /// </summary>
        private void OnReset()
        {
            CIntVariableNode varNode = Variable as CIntVariableNode;
            // This restores the value parsed from "initialValue" in the XML, not necessarily zero.
            varNode.Value = varNode.InitialValue;

            UpdateOutput();

            m_resetOutput.Execute();
        }

        //-------------------------------------------------------- 

        /// <summary>
        /// return the variable type represented by this node
        /// </summary>
        public override Type VariableType
        {
            // The node works with integer variables only. Variable is cast to CIntVariableNode
            // throughout.
            get { return typeof(int);}
        }
    }
}
