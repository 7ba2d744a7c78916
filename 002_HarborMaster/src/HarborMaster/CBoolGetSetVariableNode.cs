using Dralavia.Xml;
using System;

namespace HarborMaster
{
	/// <summary>
    /// This node contains some input that might change over the course of a
    /// quest.
    /// </summary>
    [NodeEditorAttribute("Get-Set Bool", "Variables/Bool/", IsTriggerNode = true)]
    [NodeInputContactAttribute("Value", typeof(CBoolContact))]
    [NodeOutputContactAttribute("Value", typeof(CBoolContact))]
    public class CBoolGetSetVariableNode : CGetSetVariableNode
    {
        /// <summary>
        /// This function will do the actual get operation.
        /// </summary>
        protected override void OnGet()
        {
            // Copies the stored variable value to the output; the cast assumes Variable is a
            // CBoolVariableNode.
            CGenericNodeContactValue<bool> genericOut = GetOutput("Value") as CGenericNodeContactValue<bool>;

            CBoolVariableNode variableNode = Variable as CBoolVariableNode;

            genericOut.Value = variableNode.Value;

            base.OnGet();
        }

        /// <summary>
        /// This function will update the parameter as needed.
        /// </summary>
        public override void Update()
        {
            // Refreshes the output from the variable on every update, so changes made elsewhere
            // still show.
            base.Update();

            CGenericNodeContactValue<bool> genericOut = GetOutput("Value") as CGenericNodeContactValue<bool>;
            CBoolVariableNode variableNode = Variable as CBoolVariableNode;

            genericOut.Value = variableNode.Value;
        }

        public override Type VariableType
        {
            get
            {
                return typeof (bool);
            }
        }

        /// <summary>
        /// This function will do the actual set operation.
        /// </summary>
        protected override void OnSet()
        {
            CGenericNodeContactValue<bool> genericOut = GetOutput("Value") as CGenericNodeContactValue<bool>;
            CGenericNodeContactValue<bool> genericIn = GetInput("Value") as CGenericNodeContactValue<bool>;

            CBoolVariableNode variableNode = Variable as CBoolVariableNode;

            // The input is pulled first so the value stored is current, not the one left from the
            // last update.
            genericIn.Update();

            variableNode.Value = genericIn.Value;

            // The output mirrors the new value at once instead of waiting for the next Update.
            genericOut.Value = variableNode.Value;

            base.OnSet();
        }
    }
}
