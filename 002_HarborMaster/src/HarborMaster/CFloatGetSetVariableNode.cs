/*
 * Links a float variable to graph contacts. OnGet copies the variable to the output, and Update
 * does the same on every update, so readers always see its current value. OnSet refreshes the
 * input contact, stores its value in the variable, copies it to the output and then runs the base
 * set logic.
 */
using System;

namespace HarborMaster {
    // ------------------------------------------------------------------------
    // Attributes
    // ------------------------------------------------------------------------
    [NodeEditor("Get-Set Float", "Variables/Float/", IsTriggerNode = true)]
    [NodeInputContact("Value", typeof(CFloatContact))]
    [NodeOutputContact("Value", typeof(CFloatContact))]
    public class CFloatGetSetVariableNode : CGetSetVariableNode {

        // ------------------------------------------------------------------------
        // CGetSetVariableNode Overrides
        // ------------------------------------------------------------------------
        protected override void OnGet() {
            // Both casts use as, so a missing contact or a non-float variable makes the assignment
            // throw a NullReferenceException.
            CGenericNodeContactValue<float> output = GetOutput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode floatVariable = Variable as CFloatVariableNode;
            output.Value = floatVariable.Value;
            // The output is written before the base OnGet runs, so whatever the base does next
            // sees the current value.
            base.OnGet();
        }

        public override void Update() {
            base.Update();
            CGenericNodeContactValue<float> output = GetOutput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode floatVariable = Variable as CFloatVariableNode;
            output.Value = floatVariable.Value;
        }

        public override Type VariableType {
            get { return typeof(float); }
        }

        protected override void OnSet() {
            CGenericNodeContactValue<float> output = GetOutput("Value") as CGenericNodeContactValue<float>;
            CGenericNodeContactValue<float> input = GetInput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode floatVariable = Variable as CFloatVariableNode;
            // The input is refreshed before it is read, so the stored value is the latest one from
            // upstream.
            input.Update();
            floatVariable.Value = input.Value;
            // Copying the value to the output right away lets downstream nodes see it without
            // waiting for the next Update.
            output.Value = floatVariable.Value;

            base.OnSet();
        }
    }
} // namespace HarborMaster
