/*
 * Produces localized text from the Loca Id input, using every other input contact as a format
 * argument in contact order. Each Update collects the argument values and calls the loca manager
 * only when the id, the argument count or any argument value differs from the previous Update. It
 * always stores the current values for the next comparison.
 */
using System;

namespace HarborMaster
{
	[NodeEditor("Loca Node","Localization/")]
	[NodeInputContact("Loca Id",typeof(CIntContact))]
	[NodeOutputContact("Text",typeof(CStringContact))]
	public class CQuestLocaNode : CQuestNode
	{
		private object[] oldParams = new object[0];
		private int oldId = -1;
	
		public CQuestLocaNode ()
		{
		}
		
		public override void Update ()
		{
			base.Update ();
			
			CGenericNodeContactValue<int> idIn 		= GetInput("Loca Id") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<string> outOut = GetOutput("Text") as CGenericNodeContactValue<string>;
			
			// One slot per input contact except the id contact, which is expected to be among
			// InputNodes.
			object[] inputs 						= new object[InputNodes.Count - 1];
			
			int index = 0;
			foreach (CNodeContact contact in InputNodes)
			{
				if (!(contact == idIn))
				{
					CTypedNodeContact contactData 	= contact as CTypedNodeContact;
					inputs[index++]					= contactData.GetValueAsObject();
					
				}
			}	
			
			if (oldParams.Length != inputs.Length || idIn.Value != oldId)
			{
				UpdateIfNecessary(idIn, outOut, inputs);
			} else
			{
				for (int i = 0; i < oldParams.Length; i++)
				{
					if (!oldParams[i].Equals(inputs[i]))
					{
						UpdateIfNecessary(idIn, outOut, inputs);
						break;
					}
				}
			}
			oldParams = inputs;
			oldId = idIn.Value;
		}
		
		private void UpdateIfNecessary(CGenericNodeContactValue<int> id, CGenericNodeContactValue<string> outNode, object[] inputs)
		{
			string result = string.Empty;
			// With only the id input, the text is fetched without arguments.
			if (InputNodes.Count > 1)
			{
				result = CSingleton<CDralaviaLocaManager>.GetInstance().Get(id.Value, inputs);
			} else
			{
				result = CSingleton<CDralaviaLocaManager>.GetInstance().Get(id.Value);
			}
			
			if (outNode != null)
			{
				outNode.Value = result;
			}
			
		}
	}
}
