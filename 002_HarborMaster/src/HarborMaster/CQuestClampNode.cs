/*
 * Clamps a float graph input between two other float inputs on each Update and writes the result
 * to the float output. A missing Value input counts as 0. The clamp is skipped unless both Min and
 * Max are wired, so the value then passes through unchanged.
 */
using System;
using UnityEngine;

namespace HarborMaster
{
	[NodeEditor("Clamp", "Math/")]
	[NodeInputContact("Value",typeof(CFloatContact))]
	[NodeInputContact("Min",typeof(CFloatContact))]
	[NodeInputContact("Max",typeof(CFloatContact))]
	[NodeOutputContact("Value",typeof(CFloatContact))]
	public class CQuestClampNode : CQuestNode
	{
		public override void Update()
		{
			base.Update();
			
			CGenericNodeContactValue<float> value   = GetInput("Value") as CGenericNodeContactValue<float>;
			CGenericNodeContactValue<float> min     = GetInput("Min") as CGenericNodeContactValue<float>;
			CGenericNodeContactValue<float> max     = GetInput("Max") as CGenericNodeContactValue<float>;
			CGenericNodeContactValue<float> outval  = GetOutput("Value") as CGenericNodeContactValue<float>;
			
			float val= 0f;
			if (value != null)
			{
				val = value.Value;
			}
			
			if (min != null && max != null)
			{
				val = Mathf.Clamp(val, min.Value, max.Value);
			}
			
			if (outval != null)
			{
				outval.Value = val;
			}
			
		}
	}

}
