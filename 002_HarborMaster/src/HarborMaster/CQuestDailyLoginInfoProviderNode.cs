/*
 * Looks up the daily login bonus description for the int Level input and pushes its reward
 * resource table and loca id to the matching outputs. A missing Level input counts as
 * Int32.MinValue.
 */
using System;
using HarborMaster;

namespace HarborMaster
{
	public class CQuestDailyLoginInfoProviderNode : CQuestNode
	{
		private int oldLevel = Int32.MinValue;
		
		public CQuestDailyLoginInfoProviderNode ()
		{
		}
		
		public override void Update()
		{
			base.Update();
			
			int level = Int32.MinValue;
			CGenericNodeContactValue<int> levelIn = GetInput("Level") as CGenericNodeContactValue<int>;
			
			if (levelIn != null)
			{
				level = levelIn.Value;
			}
			
			if (level != oldLevel)
			{
				CDailyLoginBonusLevelDescription description = CRStaticDataManager.Instance.GetDailyLoginBonusLevelDesc(level);
				// When no description exists for the level, both outputs keep their previous
				// values.
				if (description != null)
				{		
					CGenericNodeContactValue<CResourceTable> resourcesOut 	= GetOutput("ResourceTable") as CGenericNodeContactValue<CResourceTable>;
					CGenericNodeContactValue<int> idOut 					= GetOutput("LocaId") as CGenericNodeContactValue<int>;
					
					if (resourcesOut != null) resourcesOut.Value			= description.resourceReward;
					if (idOut != null) idOut.Value							= description.locaId;
				}
			}
		}
	}
}
