/*
 * Base for quest-graph variable nodes that expose Get and Set execution inputs, each passing on to
 * the output of the same name. Initialize looks up the four contacts declared in the attributes
 * and hooks the two inputs. OnFinished unhooks them before the base cleanup. The default handlers
 * only forward execution to the matching output; subclasses can override them.
 */
namespace HarborMaster
{
	[NodeOutputContactAttribute("Set", typeof(CExecContact))]
	[NodeInputContactAttribute("Get", typeof(CExecContact))]
	[NodeOutputContactAttribute("Get", typeof(CExecContact))]
	[NodeInputContactAttribute("Set", typeof(CExecContact))]
	public abstract class CGetSetVariableNode : CVariableModifierBaseNode
	{
		protected CExecContact m_GetInputContact;
		protected CExecContact m_SetInputContact;
		protected CExecContact m_GetOutputContact;
		protected CExecContact m_SetOutputContact;
		
		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);

			// The names must match the contact attributes on the class; a mismatch leaves the
			// field null and the subscription below throws.
			m_GetInputContact = GetInput("Get") as CExecContact;
			m_SetInputContact = GetInput("Set") as CExecContact;
			m_GetOutputContact = GetOutput("Get") as CExecContact;
			m_SetOutputContact = GetOutput("Set") as CExecContact;

			m_GetInputContact.OnExec += OnGet;
			m_SetInputContact.OnExec += OnSet;
		}

		public override void OnFinished()
		{
			m_GetInputContact.OnExec -= OnGet;
			m_SetInputContact.OnExec -= OnSet;

			base.OnFinished();
		}
		
		protected virtual void OnGet()
		{
			m_GetOutputContact.Execute();
		}
		
		protected virtual void OnSet()
		{
			m_SetOutputContact.Execute();
		}
	}
}
