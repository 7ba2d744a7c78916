/*
 * Drives the quest window, filling the description, title, portrait, up to four task rows and a
 * reward list from the quest given in OnParams. OnStart and OnUpdate both read m_Params.Quest, so
 * the params must be set before either runs. Task rows refresh in OnStart and then about once a
 * second in OnUpdate. OnUpdate also shows or hides the submit button by whether the reward can be
 * collected, and slides the description toward the page picked with BtnNext. Finishing the quest
 * collects the reward and spawns claim icons at the reward images that AddRewards recorded.
 */
using System;
using System.Collections.Generic;
using MelveLio;
using UnityEngine;


namespace HarborMaster
{
	public class CQuestLogic : CGuiLogicBase
	{
		/// <summary>
		/// Member names double as GUI element names: OnStart looks up "Task_00" to "Task_03"
		/// through ToString, and NUM_TASKS bounds that loop.
		/// </summary>
		public enum Tasks
		{
			Task_00 = 0,
			Task_01 = 1,
			Task_02 = 2,
			Task_03 = 3,
			
			NUM_TASKS = 4,
		}
		
		private CQuestLogicParams m_Params;

		private List<CQuestLogicTask> m_Tasks = new List<CQuestLogicTask>((int)Tasks.NUM_TASKS);
		private CGuiTextBox m_QuestDescription;
		private CGuiTextBox m_PlanetHeaderText;
		private CGuiButton m_SubmitButton;
		private CGuiElement m_SubmitIdleButton;
		
		private Vector3 m_TextDefaultPosition;
		
		private Vector2 m_TextLineSize;
		private float m_TextPositionCurOffset = 0.0f;
		private float m_TextPositionWantedOffset = 0.0f;
		/// <summary>
		/// The number of box heights the description text spans; BtnNext cycles the wanted offset
		/// from 0 up to this value minus one.
		/// </summary>
		private float m_NumPagesToScroll;
		private List<KeyValuePair<HarborMaster.CResourceItemData, CGuiElement>> m_RewardsItems = new List<KeyValuePair<HarborMaster.CResourceItemData, CGuiElement>>();
		private MelveLio.CRShopList m_RewardList;
		
		/// <summary>
		/// Starts at 1 so the first OnUpdate refreshes the tasks at once; after that it counts the
		/// seconds between refreshes.
		/// </summary>
		private float m_ButtonCheckTime = 1.0f;
		
		public CQuestLogic()
			: base()
		{
			Scene = "HarborQuests";
		}

		public CQuest Quest { get { return m_Params.Quest; } }

		public override void OnParams(CLogicParams _Params)
		{
			base.OnParams(_Params);
			m_Params = _Params as CQuestLogicParams;
			// A quest without task states uses the description-only scene instead of HarborQuests.
			if (m_Params.Quest.GetStates().Length == 0)
			{
				Scene = "HarborQuestsDesc";
			}
		}



		/// <summary>
		/// Builds one reward entry from the template for its type, with the icon sprite and amount
		/// text set. The image is found as "reward_00", or else "QuestBubble". The element is
		/// appended to the reward list when that list exists. A copy of the type, amount and
		/// sub-type is kept with the image so SpawnClaimIcons can place a claim icon there.
		/// </summary>
		private void AddRewards(HarborMaster.CResourceTable.CTableRow _Data)
		{
			//load correct template
			GameObject reward_template = Resources.Load(_Data.type == CRTypes.EResourceType.COLLECTABLE ? "Collectible_Template" : "QuestReward_Template") as GameObject;
			GameObject reward_object = UnityEngine.Object.Instantiate(reward_template) as GameObject;

			CGuiImage reward_Image = CUnityUtils.FindScript<CGuiImage>(reward_object, "reward_00");
			if (reward_Image == null)
				reward_Image = CUnityUtils.FindScript<CGuiImage>(reward_object, "QuestBubble");

			CDralaviaDebug.Assert(reward_Image != null);

			// text
			CGuiTextBox reward_Amount = CUnityUtils.FindScript<CGuiTextBox>(reward_object, "TB_RewardAmount");


			reward_Image.Sprite.spriteId = reward_Image.Sprite.GetSpriteIdByName(HarborMaster.Gui.CGuiHelper.GetResourceIconSpriteName(_Data));
			reward_Amount.Text = _Data.amount.ToString();

			CGuiElement reward = reward_object.GetComponent<CGuiElement>();

			if (m_RewardList)
				m_RewardList.AppendElement(reward);

			HarborMaster.CResourceItemData res = new HarborMaster.CResourceItemData();
			res.type = _Data.type;
			res.amount = _Data.amount;
			res.subResourceType = _Data.subResourceType;

			m_RewardsItems.Add(new KeyValuePair<CResourceItemData, CGuiElement>(res, reward_Image));
		}

		/// <summary>
		/// Collectables take their sprite from the inventory description of their sub-type; any
		/// other type yields "icon_" plus the type's enum name.
		/// </summary>
		private string SpriteNameForReward(CResourceTable.CTableRow _Data)
		{
			if (_Data.type == CRTypes.EResourceType.COLLECTABLE)
			{
				return CInventoryManager.Instance.GetDescription(_Data.subResourceType).Spritename;
			}

			return "icon_" + _Data.type;
		}

		public override void OnStart()
		{
			PopUp("HarborShopBG");
			base.OnStart();
			m_QuestDescription = FindElement("TB_MainQuestText") as CGuiTextBox;
			m_QuestDescription.Text = m_Params.Quest.GetDescription();
			m_TextDefaultPosition = m_QuestDescription.transform.localPosition;
			m_TextPositionCurOffset = 0.0f;
			m_TextPositionWantedOffset = 0.0f;
			
			m_TextLineSize = m_QuestDescription.Size;
			Vector2 textdim = m_QuestDescription.GetTextDimensions();
			// Example: text 250 high in a box 100 high gives ceil(2.5) = 3 pages.
			m_NumPagesToScroll = Mathf.CeilToInt(textdim.y / m_TextLineSize.y);
			
			m_PlanetHeaderText = FindElement("TB_HarborShopTitel") as CGuiTextBox;
			m_PlanetHeaderText.Text = m_Params.Quest.GetTitle();
			
			for (int i = (int)Tasks.Task_00; i < (int)Tasks.NUM_TASKS; ++i)
			{
				CQuestLogicTask task = new CQuestLogicTask();
				
				string name = ((Tasks)(i)).ToString();
				CDralaviaDebug.Log(name);
				
				// Rows whose element is missing are skipped, so m_Tasks may hold fewer than four
				// entries, and UpdateTasks works only over the rows found.
				task.m_RootElement = FindElement(name);
				if (task.m_RootElement != null)
				{
					task.m_TaskText = CUnityUtils.FindScript<CGuiTextBox>( task.m_RootElement.gameObject, "TB_QuestText" );
					task.m_TaskCompletedArrow = CUnityUtils.FindScript<CGuiElement>(task.m_RootElement.gameObject, "TaskCompletedArrow");
					task.m_IconBuildings = CUnityUtils.FindScript<CGuiImage>(task.m_RootElement.gameObject, "IconBuildings" );
					task.m_IconResources = CUnityUtils.FindScript<CGuiImage>(task.m_RootElement.gameObject, "IconResources");
					m_Tasks.Add( task );
				}
			}
			
			m_SubmitButton = FindElement("QuestSucceedBtn") as CGuiButton;
			CDralaviaDebug.Assert(m_SubmitButton != null);

			CGuiImage submitIdleButton = FindElement("QuestGiver") as CGuiImage;

			m_RewardList = FindElement("RewardList") as CRShopList;

			CGuiImage centerpicbg = FindElement("QuestImageBG") as CGuiImage;
			RootElementClaimIcons = FindElement("ClaimIconsRoot");
			if (centerpicbg != null)
			{
				centerpicbg.RenderActive = false;
			}
			
			if (m_Params != null)
			{
				UpdateTasks();

				CResourceTable loctable = m_Params.Quest.GetRewardsOrNull();
				if (loctable != null)
				{
					for (int i = 0; i < loctable.GetNumRows(); i++)
					{
						AddRewards(loctable.GetRow(i));
					}
				}

				// Set button text
				if (m_Params.Quest.QuestButtonLocaID != 0)
				{
					// Runs only for a nonzero loca id, so 0 keeps the button's own text; otherwise
					// every text box under the submit button gets the quest's id.
					CGuiTextBox[] texts = CUnityUtils.GetScripts<CGuiTextBox>(m_SubmitButton.gameObject);
					foreach (CGuiTextBox tex in texts)
					{
						tex.LocaId = m_Params.Quest.QuestButtonLocaID;
					}
				}
				
				submitIdleButton.Sprite.spriteId = submitIdleButton.Sprite.collection.GetSpriteIdByName(m_Params.Quest.GetPortraitName());
			}

			CAudioManager.Instance.Play("sfx_gui_quest_open");
		}
			
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			m_ButtonCheckTime += Time.deltaTime;
			if (m_Params != null)
			{
				if (m_ButtonCheckTime >= 1.0f)
				{
					m_ButtonCheckTime = 0.0f;
					UpdateTasks();
				}
			}
			bool questCollectAble = m_Params.Quest.RewardCollectable;
			
			if (questCollectAble)
			{
				// Checking both the current and the pending state makes this act only when
				// collectability changes, instead of re-enabling the button every frame.
				if (m_SubmitButton.NextState == CStateObjects.EState.STATE_DISABLED || m_SubmitButton.State == CStateObjects.EState.STATE_DISABLED)
				{
					m_SubmitButton.NextState = CStateObjects.EState.STATE_NORMAL;
					m_SubmitButton.RenderActive = true;
				}
			}
			else if (!questCollectAble && m_SubmitButton.NextState != CStateObjects.EState.STATE_DISABLED && m_SubmitButton.State != CStateObjects.EState.STATE_DISABLED)
			{
				m_SubmitButton.RenderActive = false;
				m_SubmitButton.NextState = CStateObjects.EState.STATE_DISABLED;
			}

			// The current offset moves toward the wanted one at one unit per second and is clamped
			// so it does not overshoot. Each unit raises the text's y by one box height, so going
			// from page 2 back to 0 takes about two seconds.
			if (m_TextPositionCurOffset < m_TextPositionWantedOffset)
			{
				m_TextPositionCurOffset += Time.deltaTime;
				if (m_TextPositionCurOffset > m_TextPositionWantedOffset)
					m_TextPositionCurOffset = m_TextPositionWantedOffset;
			}
			else
			if (m_TextPositionCurOffset > m_TextPositionWantedOffset)
			{
				m_TextPositionCurOffset -= Time.deltaTime;
				if (m_TextPositionCurOffset < m_TextPositionWantedOffset)
					m_TextPositionCurOffset = m_TextPositionWantedOffset;
			}
			Vector3 newpos = m_TextDefaultPosition;
			newpos.y += (m_TextPositionCurOffset * m_TextLineSize.y);
			m_QuestDescription.transform.localPosition = newpos;
				
		}

		/// <summary>
		/// Updates the quest information per task. This is fired once on start and then every second while the window is open
		/// </summary>
		private void UpdateTasks()
		{
			int i;

			var tasktexts = m_Params.Quest.GetStateTexts();
			var taskstates = m_Params.Quest.GetStates();
			// The text count sets how many rows show; states and images are indexed with the same
			// counter, so they need at least that many entries.
			int limit = tasktexts.Length;
		
			var taskimage = m_Params.Quest.GetImages();

			// Auto-completed quests show exactly one row, with its text replaced by localized
			// string 50.
			if (m_Params.Quest.IsAutoCompleted())
			{
				limit = 1;
				// Without tasks, the single line gets no image and shows as fulfilled.
				if (tasktexts.Length == 0)
				{
					tasktexts = new string[1];
					taskstates = new bool[] { true };
					taskimage = new KeyValuePair<EDisplayType, string>[1];
				}
				tasktexts[0] = CSingleton<CDralaviaLocaManager>.GetInstance().Get(50);
			}

			if (taskstates != null && tasktexts != null)
			{
				// Rows past the limit are disabled, so a quest with two tasks shows Task_00 and
				// Task_01 and hides the rest.
				for (i = 0; i < m_Tasks.Count; ++i)
				{
					if (i < limit)
					{
						m_Tasks[i].EnableTask(true);
						m_Tasks[i].SetText(tasktexts[i]);
						m_Tasks[i].SetImage(taskimage[i]);
						m_Tasks[i].SetCompleted(taskstates[i]);
                    }
					else
					{
					    m_Tasks[i].EnableTask(false);
					}
					
				}
			}
		}

		
		public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
		{
			base.OnGuiButtonReleased(_Button, _EventIdentifier);
			
			if (_EventIdentifier == "BtnClose")
			{
				CLogicManager.Instance.RemoveLogic(this);
			}
			else
			if (_EventIdentifier == "BtnBGClose")
			{
				CLogicManager.Instance.RemoveLogic(this);
			}
			else
			if (_EventIdentifier == "Btn_FinishQuest")
			{
				// The reward is collected before the claim icons spawn; the icons take their data
				// and positions from m_RewardsItems, not from the quest.
				m_Params.Quest.CollectReward();
				
				SpawnClaimIcons();
				RemoveAfterClaimIconsFinished();
				
				PopOut("HarborShopBG");
				UnDim("background");
			}
			else if (_EventIdentifier == "BtnNext")
			{
				// Example with 3 pages: the offset goes 1, 2, then 3 % 3 = 0, wrapping back to the
				// first page.
				m_TextPositionWantedOffset += 1;
				m_TextPositionWantedOffset %= m_NumPagesToScroll;
				
			}
		}
		
		private void SpawnClaimIcons()
		{
			for (int i = 0; i < m_RewardsItems.Count; ++i)
			{
				CResourceItemData res = m_RewardsItems[i].Key;
				Vector3 pos = m_RewardsItems[i].Value.transform.position;

				SpawnClaimIcon(res, pos);
			}
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
