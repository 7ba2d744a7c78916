/*
 * Fills and drives one achievement row. SetAchievement writes the title, optional description,
 * portal badge and background sprite, progress text and bar, and reward icons. It can be called
 * again to reuse the row. UpdateButton runs every frame to keep the collect button in step with
 * the achievement's done and claimed flags.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

public class CGuiAchievementsCollection : MonoBehaviour 
{
	public CGuiImageSliced Background;
	public CGuiElement AlvarioLogo;
	public CGuiButton CollectButton;
	public MelveLio.CGuiResourceList RewardList;
	public CGuiTextBox TitleTextBox;
	public CGuiTextBox DescriptionTextBox;

	public CGuiElement RootElement;

	//progress
	public CGuiTextBox ProgressTextBox;
	public CGuiImageSliced ProgressImg;

	private CAchievement m_Achievement;
	private CGuiTextBox m_BtnDisabledText;
	private List<KeyValuePair<int, CGuiResourceIcon>> m_Icons = new List<KeyValuePair<int, CGuiResourceIcon>>();
	
	/// <summary>
	/// Full progress-bar width, captured from the sprite on the first SetAchievement. The value -1
	/// marks it unset, because later calls overwrite the sprite's width.
	/// </summary>
	private float m_vStartDimX = -1;

	public void SetAchievement(CAchievement _achieve)
	{
		m_Achievement = _achieve;

		TitleTextBox.LocaId = _achieve.TitleLocaId;

		if(null != DescriptionTextBox)
		{
			DescriptionTextBox.LocaId = _achieve.DescriptionLocaId;
		}

		UpdateButton();

		CAchievementInfo info = CAchievementRegistry.Instance.GetAchievementInfo(_achieve.AchievementName);
		if(true == info.IsPortalAchievement)
		{
			AlvarioLogo.Enabled = true;
			AlvarioLogo.RenderActive = true;

			CUnityUtils.ChangeSpriteSameCollection(Background.SlicedSprite, "NeedResBgA_gold");
		}
		else
		{
			AlvarioLogo.Enabled = false;
			AlvarioLogo.RenderActive = false;

			CUnityUtils.ChangeSpriteSameCollection(Background.SlicedSprite, "NeedResBgA");
		}

		//progress
		ProgressTextBox.Text = _achieve.CalcCurrentProgress().ToString() + "/" + _achieve.CalcMaxProgress().ToString();
		if(m_vStartDimX < 0)
		{
			m_vStartDimX = ProgressImg.SlicedSprite.dimensions.x;
		}
		float progress = _achieve.CalcCurrentProgressPercent();
		if(progress > 0.0f)
		{
			// Width is progress times full width, kept between 26.8 and full. With a full width of
			// 200, 0.5 gives 100, and 0.05 gives 10, which is raised to 26.8. Progress 0 hides the
			// bar instead.
			ProgressImg.SlicedSprite.dimensions = new Vector2(CUtils.Clamp(progress * m_vStartDimX, 26.8f, m_vStartDimX), ProgressImg.SlicedSprite.dimensions.y);
			ProgressImg.RenderActive = true;
		}
		else
		{
			ProgressImg.RenderActive = false;
		}

		// With no Reward, the icon list is left as it was.
		if (_achieve.Reward != null)
		{
			RewardList.ClearResourceList();
			for (int i = 0; i < _achieve.Reward.GetNumRows(); i++)
			{
				CResourceTable.CTableRow row = _achieve.Reward.GetRow(i);
				RewardList.AddResourceIcon(row);
			}
		}
	}

	public CAchievement GetAchievement()
	{
		return m_Achievement;
	}

	public void Update()
	{
		UpdateButton();
	}

	public void UpdateButton()
	{
		if(m_Achievement == null)
		{
			return;
		}

		if(m_BtnDisabledText == null)
		{
			// Found once and reused.
			m_BtnDisabledText = CUnityUtils.FindGameObject(CollectButton.gameObject, "GuiImageSliced_disable").GetComponentInChildren<CGuiTextBox>();
		}

		// STATE_EOL means no change; a new state is only pushed when the button must actually
		// switch.
		CStateObjects.EState nextState = CStateObjects.EState.STATE_EOL;

		if (m_Achievement.IsDone == false)
		{
			if (CollectButton.State != CStateObjects.EState.STATE_DISABLED)
			{
				nextState = CStateObjects.EState.STATE_DISABLED;
			}
			m_BtnDisabledText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get((int)CLocaKeys.ACHIEVEMENTS_COLLECT);
		}
		else if (m_Achievement.IsClaimed)
		{
			if (CollectButton.State != CStateObjects.EState.STATE_DISABLED)
			{
				nextState = CStateObjects.EState.STATE_DISABLED;
			}
			m_BtnDisabledText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get((int)CLocaKeys.ACHIEVEMENTS_COLLECTED);
		}
		else if ((CollectButton.State == CStateObjects.EState.STATE_DISABLED) || (CollectButton.State == CStateObjects.EState.STATE_EOL))
		{
			nextState = CStateObjects.EState.STATE_NORMAL;
		}

		if (nextState != CStateObjects.EState.STATE_EOL)
		{
			CollectButton.NextState = nextState;
			CollectButton.ScreenPostUpdate(CollectButton.transform.parent.GetComponent<CGuiElement>());
		}
	}

	public bool IsClaimable()
	{
		if(m_Achievement != null)
		{
			return m_Achievement.IsDone;
		}

		return false;
	}

	public bool IsClaimed()
	{
		if(m_Achievement != null)
		{
			return m_Achievement.IsClaimed;
		}

		return false;
	}

	/// <summary>
	/// Claims at most once, then refreshes the button right away instead of waiting for the next
	/// Update.
	/// </summary>
	public void Claim()
	{
		if(IsClaimable() && !IsClaimed())
		{
			m_Achievement.Claim();
			CDralaviaDebug.Log("Claim: " + m_Achievement.name);
			UpdateButton();
		}
	}
}
