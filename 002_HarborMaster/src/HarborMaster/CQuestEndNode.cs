/*
 * Reads the quest's end state from its input contacts by position on each Update: the first input
 * gives done and the optional second input gives success.
 */
namespace HarborMaster
{
	public class CQuestEndNode : CQuestNode
	{
		private bool m_IsDone = false;
		public bool IsDone
		{
			get { return this.m_IsDone; }
			private set { this.m_IsDone = value; }
		}

		private bool m_IsSuccessfull = false;
		public bool IsSuccessfull
		{
			get { return this.m_IsSuccessfull; }
			private set { this.m_IsSuccessfull = value; }
		}

		public override void Update()
		{
			base.Update();
			if (InputNodes.Count > 0)
			{
				CGenericNodeContactValue<bool> isDone = InputNodes[0] as CGenericNodeContactValue<bool>;
				CGenericNodeContactValue<bool> isSuccessful = null;
				if (InputNodes.Count > 1)
				{
					isSuccessful = InputNodes[1] as CGenericNodeContactValue<bool>;
				}
				if (isDone != null)
				{
					IsDone = isDone.Value;
					if (isSuccessful != null)
					{
						IsSuccessfull = isSuccessful.Value;
					} else
					{
						// Whenever the first input is a bool but there is no bool second input,
						// success is set true whatever done is. For example, a true first input
						// with no second input gives IsDone true and IsSuccessfull true.
						IsSuccessfull = true;
					}
					
										
				} else
				{
					CDralaviaDebug.LogWarning("End Node has no valid InputNodes of type bool!");
				}
			}
			else
			{
				CDralaviaDebug.LogWarning("End Node has no valid InputNodes of type bool!");
			}
		}
	}
}
