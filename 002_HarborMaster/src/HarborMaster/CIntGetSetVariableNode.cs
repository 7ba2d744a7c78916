/*
 * Node-graph node that reads and writes an integer variable through a Value input contact and a
 * Value output contact. Each path casts Variable to CIntVariableNode and uses it without a null
 * check.
 */
using System;

namespace HarborMaster
{
    [NodeInputContact("Value", typeof(CIntContact))]
    [NodeEditor("Get-Set Int", "Variables/Int/", IsTriggerNode=true)]
    [NodeOutputContact("Value", typeof(CIntContact))]
	public class CIntGetSetVariableNode : CGetSetVariableNode
	{
		public override Type VariableType
		{
			get
			{
				return typeof(int);
			}
		}

		protected override void OnGet()
		{
			CGenericNodeContactValue<int> output = base.GetOutput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode cIntVariableNode = this.Variable as CIntVariableNode;
			output.Value = cIntVariableNode.Value;
			base.OnGet();
		}

		/// <summary>
		/// Refreshes the output after the base update, so it follows changes made to the variable
		/// elsewhere.
		/// </summary>
		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<int> output = base.GetOutput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode cIntVariableNode = this.Variable as CIntVariableNode;
			output.Value = cIntVariableNode.Value;
		}

		protected override void OnSet()
		{
			CGenericNodeContactValue<int> output = base.GetOutput("Value") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> input = base.GetInput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode cIntVariableNode = this.Variable as CIntVariableNode;
			// Pulls the current input value first so the variable receives the latest value, then
			// mirrors it onto the output before the base set runs.
			input.Update();
			cIntVariableNode.Value = input.Value;
			output.Value = cIntVariableNode.Value;
			base.OnSet();
		}
	}
}
