/*
 * A quest-graph node that combines float inputs with one arithmetic operation and writes the
 * result to its "Result" output on each Update. Input1 and Input2 form the first step, and any
 * other float input contacts are then folded in one by one with the same operation. The chosen
 * operation is saved as its integer enum value in a "mathType" XML attribute.
 */
namespace HarborMaster {

using System;
using System.Collections.Generic;
using Dralavia.Xml;

[NodeOutputContactAttribute("Result", typeof(CFloatContact))]
[NodeInputContactAttribute("Input1", typeof(CFloatContact))]
[NodeInputContactAttribute("Input2", typeof(CFloatContact))]
[NodeEditorAttribute("Math", "Math/")]
public class CQuestMathNode : CQuestNode
{
    //-------------------------------------------------------------------------
    // Types
    public enum EMathType	// DO NOT CHANGE THE VALUES, THEY ARE SERIALIZED!
    {
        ADD			= 0,
        SUBTRACT	= 1,
        MULTIPLY	= 2,
        DIVIDE	= 3
    };

    //-------------------------------------------------------------------------
	// Public
	//-------------------------------------------------------------------------
    public EMathType MathType { get { return mathType; } set { mathType = value; } }
	
	//-------------------------------------------------------------------------
	public override void Update() 
	{
		base.Update();
		
		var input1 = GetInput("Input1") as CGenericNodeContactValue<float>;
		var input2 = GetInput("Input2") as CGenericNodeContactValue<float>;
		var result = GetOutput("Result") as CGenericNodeContactValue<float>;
			
		// An enum value outside the four cases matches no branch, so the result stays 0.
		float val = 0;
		switch( mathType )
		{
		case EMathType.ADD:
			val = input1.Value + input2.Value;
			// Extra float inputs are recognised by reference and skip Input1 and Input2, so those
			// two are never counted twice. For example, with inputs 10 and 3 and one extra input
			// of 2, ADD gives 15.
			foreach( var contact in InputNodes )
			{
				var input = contact as CFloatContact;
				if( input != null && input != input1 && input != input2 )
					val += input.Value;
			}
			break;
			
		case EMathType.SUBTRACT:
            val = input1.Value - input2.Value;
			// Every extra input is subtracted from the running value. With inputs 10 and 3 and an
			// extra input of 2, the result is 10 - 3 - 2 = 5.
			foreach( var contact in InputNodes )
			{
				var input = contact as CFloatContact;
				if( input != null && input != input1 && input != input2 )
					val -= input.Value;
			}
			break;
			
		case EMathType.MULTIPLY:
			val = input1.Value * input2.Value;
			foreach( var contact in InputNodes )
			{
				var input = contact as CFloatContact;
				if( input != null && input != input1 && input != input2 )
					val *= input.Value;
			}
			break;
		
		case EMathType.DIVIDE:
            // Float division by zero gives infinity or NaN rather than throwing, and that value is
            // passed on to the output.
            val = input1.Value / input2.Value;
			foreach( var contact in InputNodes )
			{
				var input = contact as CFloatContact;
				if( input != null && input != input1 && input != input2 )
					val /= input.Value;
			}
			break;
		}
		
		result.Value = val;
	}
	
	//-------------------------------------------------------------------------
	public override void Serialize(XmlNode myNode,Dictionary<CNodeContact,XmlElement> serializedContacts,bool useReflection)
	{
		base.Serialize(myNode,serializedContacts,useReflection);
		// The enum is written as its integer value, which is why those values must not change.
		XmlHelper.AddAttribute(myNode,"mathType",((int)mathType).ToString());
	}
	
	//-------------------------------------------------------------------------
	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
		
		int val;
		// mathType is assigned only when parsing succeeds, so a missing attribute leaves the
		// current value, which is ADD (0) by default.
		if( XmlHelper.ParseInt(myNode,"mathType",out val) )
			mathType = (EMathType)val;
	}
	
	//-------------------------------------------------------------------------
	// Protected/Private
	//-------------------------------------------------------------------------
	// Private:

	private EMathType mathType;
}
}
