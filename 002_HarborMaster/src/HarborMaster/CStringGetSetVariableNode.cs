/*
 * Quest node that reads and writes a string variable. OnGet and Update copy the variable's value
 * to the "Value" output. OnSet stores the "Value" input into the variable and then mirrors the
 * variable back to the output. Each step runs before the base implementation is called.
 */
using System;
using Dralavia.Xml;


namespace HarborMaster
{
	[NodeOutputContact("Value", typeof(CStringContact))]
	[NodeInputContact("Value", typeof(CStringContact))]
	[NodeEditor("Get-Set String", "Variables/String/", IsTriggerNode = true)]
	public class CStringGetSetVariableNode : CGetSetVariableNode
	{
		protected override void OnGet()
		{
			// Publishes the variable's current value on the output before base.OnGet runs, so
			// anything base.OnGet triggers sees the current value.
			CGenericNodeContactValue<string> outContact =
				GetOutput ("Value") as CGenericNodeContactValue<string>;
			
			CStringVariableNode var = Variable as CStringVariableNode;
			outContact.Value = var.Value;
			
			base.OnGet ();
		}
		public override Type VariableType
		{
			get { return typeof(string); }
		}
		/// <summary>
		/// Refreshes the output on each update so it tracks the variable even without a get.
		/// </summary>
		public override void Update ()
		{
			base.Update ();
			
			CGenericNodeContactValue<string> outContact = GetOutput ("Value") as CGenericNodeContactValue<string>;
			CStringVariableNode varContact = Variable as CStringVariableNode;
			outContact.Value = varContact.Value;
		}
		
		protected override void OnSet()
		{
			CGenericNodeContactValue<string> outContact = GetOutput ("Value") as CGenericNodeContactValue<string>;
			CGenericNodeContactValue<string> intContact = GetInput ("Value") as CGenericNodeContactValue<string>;
			
			CStringVariableNode varContact = Variable as CStringVariableNode;
			// The input contact is updated before its Value is read and stored in the variable.
			intContact.Update ();
			varContact.Value = intContact.Value;
			outContact.Value = varContact.Value; // Outputs the value from var, not the input (Because we might have later overwritten the input with our variable's value.
			
			base.OnSet ();
		}
	}
}
