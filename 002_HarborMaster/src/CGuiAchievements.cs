/*
 * Runs the achievements screen. OnStart sorts all active achievements and creates GUI rows only
 * for the first m_iNumGuiElements of them. It pads the list with placeholders for the rest and
 * lets CGuiAchievementListHelper refill the rows as the list scrolls. Claiming through a row's
 * collect button moves that achievement to the end. The scroll position lives in a static field,
 * so reopening the screen restores it.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

public class CGuiAchievements : CGuiLogicBase {
	/// <summary>
	/// Written every PostUpdate and read back in OnStart after the list is filled.
	/// </summary>
	private static float s_fLastAccessedScrollPosition;

	private CGuiTextBox m_CurrentAchievements;
	private CGuiTextBox m_MaxAchievements;
	private CGuiElement m_AchievementTemplate;
	private CGuiList m_CollectionListItem;
	private List<CGuiAchievementsCollection> m_CollectionList;

	private CGuiAchievementListHelper m_AchievementListHelper;

	/// <summary>
	/// Number of real row objects; placeholders cover the remaining achievements.
	/// </summary>
	private int m_iNumGuiElements = 6;

	public CGuiAchievements()
	{
		IsPopup = false;
		Scene = "Achievement";
		m_CollectionList = new List<CGuiAchievementsCollection>();
	}

	public override void OnStart()
	{
		base.OnStart();

		// Must be found before PopulateAchievementsList, which appends rows to this list.
		m_CollectionListItem = FindElement("CollectionList") as CGuiList;

		PopulateAchievementsList();
		m_CollectionListItem.ListPosition = s_fLastAccessedScrollPosition;
    }

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	public override void PostUpdate()
	{
		base.PostUpdate();
		s_fLastAccessedScrollPosition = m_CollectionListItem.ListPosition;
	}


	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier) 
    {
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		switch(_EventIdentifier) {
			case "BtnClose":
			case "BtnBGClose":
				CLogicManager.Instance.RemoveLogic(this);
				break;

			default:
				// A collect button whose achievement is not claimable, or is already claimed,
				// returns here without reaching the list. Any button that matches no row is passed
				// on to the list.
				foreach(CGuiAchievementsCollection collection in m_CollectionList)
				{
					if (collection.CollectButton == _Button)
					{
						if(collection.IsClaimable() && !collection.IsClaimed())
						{
							collection.Claim();

							//Regrouping and putting last
							m_AchievementListHelper.InsertLast(collection);
						}
						else
						{
							return;
						}
						break;
					}
				}

                m_CollectionListItem.OnGuiButtonReleased(_Button, _EventIdentifier);
                break;
		}
	}

    public override void OnEnd() 
    {
		base.OnEnd();
	}

	/// <summary>
	/// Labels are looked up on first use. For example, 5 and 12 show as "5" and "/12".
	/// </summary>
	protected void SetAchievementCountValues(int currentAchievements, int totalAchievements)
	{
		if(m_CurrentAchievements == null)
		{
			m_CurrentAchievements = FindElement("CurLvlTxt") as CGuiTextBox;
		}

		if(m_MaxAchievements == null)
		{
			m_MaxAchievements = FindElement("MaxLvlTxt") as CGuiTextBox;
		}

		m_CurrentAchievements.Text = currentAchievements.ToString();
		m_MaxAchievements.Text = "/" + totalAchievements;
	}

	/// <summary>
	/// The template is hidden once and only serves as the source for clones.
	/// </summary>
	protected void InitAchievementTemplate()
	{
		if(m_AchievementTemplate == null)
		{
			m_AchievementTemplate = FindElement("Achievement_Template");
			CGuiElement element = m_AchievementTemplate;
			element.RenderActive = false;
			element.Enabled = false;
		}
	}

	protected CGuiElement CreateAchievement()
	{
		InitAchievementTemplate();

		GameObject klon = GameObject.Instantiate(m_AchievementTemplate.gameObject) as GameObject;
		CGuiElement element = klon.GetComponent<CGuiElement>();
		element.RenderActive = true;
		element.Enabled = true;
		return element;
	}

    /// <summary>
    /// The three partitions only feed the meter, which counts ready and claimed achievements as
    /// achieved. For example, 10 active with 2 claimed and 3 done shows 5 and /10.
    /// </summary>
    private void PopulateAchievementsList()
    {
		List<CAchievement> allAchievementsList = new List<CAchievement>();

        List<CAchievement> completedAchievementsList = new List<CAchievement>();
        List<CAchievement> readyToCollectAchievementsList = new List<CAchievement>();
        List<CAchievement> remainingAchievementsList = new List<CAchievement>();
        int achievementCounter = 0;

        foreach (var achievement in CAchievementManager.Instance.ActiveAchievementsList)
        {
            if (achievement.IsClaimed)
            {
                completedAchievementsList.Add(achievement);
            }
            else if (achievement.IsDone)
            {
                readyToCollectAchievementsList.Add(achievement);
            }
            else
            {
                remainingAchievementsList.Add(achievement);
            }
            achievementCounter++;
			allAchievementsList.Add(achievement);
		}

		int guiElementsCount = m_iNumGuiElements;

		allAchievementsList.Sort(CompareAchievements);

		// The loop visits every entry, but only the first m_iNumGuiElements get rows.
		foreach(var achievement in allAchievementsList)
		{
			if(guiElementsCount > 0)
			{
				CreateAndAddToList(achievement);
				guiElementsCount--;
			}
		}
		// Placeholders stand in for the achievements that have no row, so the list spans the full
		// count.
		m_CollectionListItem.AppendPlaceholderElements( achievementCounter - m_iNumGuiElements );
		m_AchievementListHelper = new CGuiAchievementListHelper();
		m_AchievementListHelper.SetAchievementList(allAchievementsList, m_CollectionList);
		// Scrolling in the list calls back into the helper's OnSwitchListElement.
		m_CollectionListItem.SetHandler(m_AchievementListHelper.OnSwitchListElement);

		// Update Meter Value
		SetAchievementCountValues(readyToCollectAchievementsList.Count + completedAchievementsList.Count, achievementCounter);
    }
	
	/// <summary>
	/// Sort order: unclaimed before claimed, then done before not done, then higher progress first
	/// (nearly equal progress counts as a tie), then portal achievements first, then ascending
	/// sortIndex. For example, a claimed and b not gives 1 - 0 = 1, so a sorts after b.
	/// </summary>
	private int CompareAchievements(CAchievement a, CAchievement b)
	{
		int iFirstCompare = (a.IsClaimed ? 1 : 0) - (b.IsClaimed ? 1 : 0);
		if(0 != iFirstCompare)
		{
			return iFirstCompare;
		}

		//done 
		int isDoneDif = (a.IsDone ? 1 : 0) - (b.IsDone ? 1 : 0);
		if(isDoneDif != 0)
		{
			return -isDoneDif;
		}

		float progressA = a.CalcCurrentProgressPercent();
		float progressB = b.CalcCurrentProgressPercent();
		if(!Mathf.Approximately(progressA, progressB))
		{
			if(progressA > progressB)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}
		
		int isPotalChange = (a.achievementInfo.IsPortalAchievement ? 1 : 0) - (b.achievementInfo.IsPortalAchievement ? 1 : 0);
		if(0 != isPotalChange)
		{
			return -isPotalChange;
		}
		
		int sortIndexA = a.achievementInfo.sortIndex;
		int sortIndexB = b.achievementInfo.sortIndex;
		return (sortIndexA - sortIndexB);
	}

	protected void CreateAndAddToList(CAchievement _achieve)
	{
		CGuiElement Achievement = CreateAchievement();

		CGuiAchievementsCollection Collection = Achievement.GetComponent<CGuiAchievementsCollection>();
		// The row's root goes into the list, and the collection goes into m_CollectionList, which
		// OnGuiButtonReleased searches and the helper recycles.
		m_CollectionListItem.AppendElement(Collection.RootElement);
		m_CollectionList.Add(Collection);

		Collection.SetAchievement(_achieve);
	}
}
