/*
 * Logic node that counts how many of its boolean inputs are true. It outputs that count, the
 * number of boolean inputs, and whether all of them are true.
 */
using System;
using HarborMaster;

[NodeOutputContact("All", typeof(CBoolContact))]
[NodeEditor("Boolean Count", "Logic/")]
[NodeOutputContact("Total Count", typeof(CIntContact))]
[NodeOutputContact("Count", typeof(CIntContact))]

public class CQuestBooleanCountNode : CQuestNode
{
    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<int> oCount = GetOutput("Count") as CGenericNodeContactValue<int>;
        CGenericNodeContactValue<int> oTotalCount = GetOutput("Total Count") as CGenericNodeContactValue<int>;
        CGenericNodeContactValue<bool> oAll = GetOutput("All") as CGenericNodeContactValue<bool>;

        int count = 0;
        int tcount = 0;

        foreach (var input in InputNodes)
        {
            var casted = input as CGenericNodeContactValue<bool>;
            // Inputs that are not boolean contacts are skipped and add nothing to the total.
            if (casted == null)
                continue;

            tcount++;

            if (casted.Value == true)
                count++;
        }

        oCount.Value = count;
        oTotalCount.Value = tcount;
        // With 3 boolean inputs of which 2 are true, the outputs are Count 2, Total Count 3 and
        // All false; with no boolean inputs, All is true because 0 equals 0.
        oAll.Value = count == tcount;
    }
}
