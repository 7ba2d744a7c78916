/*
 * Quest logic node that, on each Update and after the base update, executes every non-null output
 * contact in the order OutputNodes lists them.
 */
using UnityEngine;

namespace HarborMaster
{
    [NodeEditorAttribute("Sequence", "Logic/", CreateOutputExecutionNode = false)]
    public class CSequenceNode : CQuestNode
    {
        public override void Update()
        {
            base.Update();

            foreach (CExecContact childNode in OutputNodes)
            {
                if (childNode == null)
                {
                    continue;
                }

                childNode.Execute();
            }
        }
    }
}
