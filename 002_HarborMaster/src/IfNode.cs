/*
 * Branch node: each Update, after the base update, reads the bool on the Condition input and
 * executes the True output when it is set, otherwise the False output, so one branch fires per
 * call.
 */
using HarborMaster;
using UnityEngine;
using Object = UnityEngine.Object;

[NodeEditor("If", "Logic/")]
[NodeInputContact("Condition", typeof (CBoolContact))]
[NodeOutputContact("True", typeof (CExecContact))]
[NodeOutputContact("False", typeof (CExecContact))]
internal sealed class IfNode : CQuestNode
{
  public override void Update()
  {
    base.Update();
    var genericNodeContactValue = GetInput("Condition") as CGenericNodeContactValue<bool>;
    var execContact1 = GetOutput("True") as CExecContact;
    var execContact2 = GetOutput("False") as CExecContact;
    
    if (genericNodeContactValue.Value)
      execContact1.Execute();
    else
      execContact2.Execute();
  }
}
