/*
 * Math node that copies its Int input to a Float output.
 */
using System;
using UnityEngine;
using HarborMaster;

[NodeEditor("Int To Float", "Math/")]
[NodeInputContact("Int", typeof(CIntContact))]
[NodeOutputContact("Float", typeof(CFloatContact))]
public class CQuestIntToFloatNode : CQuestNode
{
    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<int> input = GetInput("Int") as CGenericNodeContactValue<int>;
        CGenericNodeContactValue<float> outputContact = GetOutput("Float") as CGenericNodeContactValue<float>;
        // The implicit int-to-float conversion is exact only up to 2^24, so 16777217 becomes
        // 16777216.
        outputContact.Value = input.Value;
    }
}
