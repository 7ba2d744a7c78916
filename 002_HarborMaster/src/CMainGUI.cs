using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;
using Dralavia.Plugins.Alvario;

public class CMainGUI : CGuiLogicBase
{
	public static CMainGUI currentInstance;
	
	private CGuiTextBox m_sLevelTextBox;
	private CGuiTextBox m_sFPLevelTextBox;
	private CGuiButton buttonInventory;
	private MelveLio.CGuiQuestList m_sPlayerQuestList;
	private CGuiImageSliced m_sSettingsBg;
	private CGuiButton m_SFXButton;
	private CGuiButton m_AmbientButton;
	private CGuiButton m_BGMusicButton;
	private CGuiElement m_sStartPos;
	private CGuiElement m_sTargetPos;
	private FriendActionPopup m_FriendsPopup;
	private CGuiElement m_sPlayerInfo;
	private CGuiElement m_sFriendshipInfo;
	private CProgressBar m_ProgressBarXP;
	private CProgressBar m_ProgressBarFP;
	private CGuiElement m_sEnergyInfo;
	private CGuiTextBox m_EnergyTimeLabel;
	private CProgressBar m_ProgressBarEnergy;
	private float m_EnergyProgessBarPercentage;
	private Tweener m_sEnergyBarTween;
	private CGuiElement m_sFriendshipEnergyInfo;
	private CProgressBar m_ProgressBarFriendshipEnergy;
	private float mFPEnergyProgessBarPercentage;
	private CGuiTextBox m_FriendshipEnergyLabel;
	private int m_LevelPanel;
	private int m_FriendshipLevelPanel;
	private List<CGuiButton> m_aMouseOverButtons;
	private bool m_sMouseOverGui;
	private bool m_bShowSettingsAtCenter;
	private CGuiElement m_RootClaimIcons;
	private CGuiElement m_RootClaimIconsFront;
	private CGuiElement m_RootOverheadButtons;
	private CGuiElement m_RootOverheadProgressBars;
	private List<CClaimIcon2> mRemoveClaimIcons;
	private CGuiElement m_sRadarActive;
	private MelveLio.CGuiFriendsList m_FriendsList;
	private CForeignHarborGUI m_ForeignHarborGUI;
	private CGuiElement m_sTestButton;
	private CGuiElement m_invitestatus;
	private SocialElementsPopup m_SocialPopup;
	private CGuiImage m_AchievementActiveImage;
	private CGuiImage m_InventoryActiveImage;
	private Dictionary<CRTypes.EResourceType, CGuiTextBox> m_sResourceTextBoxes = new Dictionary<CRTypes.EResourceType, CGuiTextBox>();
	private Dictionary<CRTypes.EResourceType, int> m_sResourceValues = new Dictionary<CRTypes.EResourceType, int>();
	private Dictionary<CRTypes.EResourceType, int> myNewValues = new Dictionary<CRTypes.EResourceType, int>();
	private Dictionary<CRTypes.EResourceType, Tweener> m_sResourceTweeners = new Dictionary<CRTypes.EResourceType, Tweener>();
	private Stack<CEntityBuilding> BuildingsUpgradedStack = new Stack<CEntityBuilding>(32);
	private List<CClaimIcon2> mClaimIcons = new List<CClaimIcon2>();
	
	public CMainGUI()
	{
		base.Scene = "MainGUI";
		IsPopup = false;
	}
	
	public bool MouseOverGui
	{
		get { return m_sMouseOverGui; }
	}
	
	public Stack<CEntityBuilding> BuildingsUpgraded
	{
		get { return BuildingsUpgradedStack; }
		set { BuildingsUpgradedStack = value; }
	}

	public override void OnStart()
	{
		base.OnStart();
		CDralaviaDebug.Log("Starting MainGui");
		CGuiElement questArea = FindElement("QuestArea");
		CDralaviaDebug.Assert(questArea != null);
		m_sPlayerQuestList = questArea.GetComponent<MelveLio.CGuiQuestList>();

		buttonInventory = FindElement("GuiButton_Inventory") as CGuiButton;
		CDralaviaDebug.Assert(buttonInventory != null);
		SetInventoryButtonStatus(false);
		m_sLevelTextBox = FindElement("TB_PlayerLevel") as CGuiTextBox;
		m_sLevelTextBox.Text = "0";
		m_sFPLevelTextBox = FindElement("TB_PlayerFPLevel") as CGuiTextBox;
		m_sFPLevelTextBox.Text = "0";
		m_sSettingsBg = FindElement("SettingsBg") as CGuiImageSliced;
		m_sStartPos = FindElement("StartPos");
		m_sTargetPos = FindElement("TargetPos");
		m_aMouseOverButtons = FindElements<CGuiButton>();
		m_sRadarActive = FindElement("GuiElement_RadarActive");
		CDralaviaDebug.Assert(m_sRadarActive != null, "GuiElement_RadarActive element not found.");
		m_sRadarActive.Enabled = false;
		m_sRadarActive.RenderActive = false;
		
		m_sPlayerInfo = FindElement("Lvl_PlayerInfo");
		CGuiElement progressBarXP = FindElement("Fillbar_XP");
		tk2dSprite progressXP = progressBarXP.GetComponent<tk2dSprite>();
		m_ProgressBarXP = new CProgressBar();
		m_ProgressBarXP.Init(progressXP, false, EUVMode.STRETCH, EVertMode.FROM_TOP);
		m_ProgressBarXP.SetValueNormalized(0f);

		m_sFriendshipInfo = FindElement("FP_PlayerInfo");
		CGuiElement progressBarFP = FindElement("Fillbar_PlayerFP");
		tk2dSprite progressFP = progressBarFP.GetComponent<tk2dSprite>();
		m_ProgressBarFP = new CProgressBar();
		m_ProgressBarFP.Init(progressFP, false, EUVMode.STRETCH, EVertMode.FROM_TOP);
		m_ProgressBarFP.SetValueNormalized(0f);
		m_sFriendshipInfo.Enabled = false;
		m_sFriendshipInfo.RenderActive = false;

		m_sEnergyInfo = FindElement("Energy_PlayerInfo");
		CDralaviaDebug.Assert(m_sEnergyInfo != null);
		CGuiElement progressBarEnergy = FindElement("Fillbar_Energy");
		tk2dSprite progressEnergy = progressBarEnergy.GetComponent<tk2dSprite>();
		m_ProgressBarEnergy = new CProgressBar();
		m_ProgressBarEnergy.Init(progressEnergy, false, EUVMode.STRETCH, EVertMode.FROM_TOP);
		m_ProgressBarEnergy.SetValueNormalized(1f);
		m_EnergyTimeLabel = FindElement("TB_EnergyTime") as CGuiTextBox;

		m_sFriendshipEnergyInfo = FindElement("FP_Energy_PlayerInfo");
		CDralaviaDebug.Assert(m_sFriendshipEnergyInfo != null);
		CGuiElement progressBarFPEnergy = FindElement("Fillbar_FPEnergy");
		tk2dSprite progressFPEnergy = progressBarFPEnergy.GetComponent<tk2dSprite>();
		m_ProgressBarFriendshipEnergy = new CProgressBar();
		m_ProgressBarFriendshipEnergy.Init(progressFPEnergy, false, EUVMode.STRETCH, EVertMode.FROM_TOP);
		m_ProgressBarFriendshipEnergy.SetValueNormalized(1f);
		m_FriendshipEnergyLabel = FindElement("TB_FPEnergy") as CGuiTextBox;
		m_sFriendshipEnergyInfo.Enabled = false;
		m_sFriendshipEnergyInfo.RenderActive = false;

		InitResourceEntries();
		
		m_RootClaimIcons = FindElement("RootClaimIcons");
		m_RootClaimIconsFront = FindElement("RootClaimIconsFront");
		m_RootOverheadButtons = FindElement("RootOverheadButtons");
		m_RootOverheadProgressBars = FindElement("RootOverheadProgressBars");

		m_FriendsList = FindElement("FriendsList") as MelveLio.CGuiFriendsList;
		m_FriendsList.Init(this, FindElement("socialElementsBg") as CGuiImageSliced);
		CGuiElement friendActions = FindElement("FriendActions");
		m_FriendsPopup = new FriendActionPopup(friendActions);
		m_SocialPopup = new SocialElementsPopup(FindElement("SocialElements"));

		CGuiElement bg = FindElement("HarborTitleBg");
		bg.RenderActive = false;
		bg.Enabled = false;
		
		m_sTestButton = FindElement("TB_Testmode");
		if (CRGlobals.IsConfiguredForRelease() == true)
		{
			m_sTestButton.GetComponent<CGuiTextBox>().renderer.active = false;
		} else {
			m_sTestButton.GetComponent<CGuiTextComponent>().Text = "Testbuild: " + CRGlobals.BUILD_ID;
		}
		
		currentInstance = this;
		CLogicManager.Instance.AddLogic<CBuildingHUD>();
		CLogicManager.Instance.AddLogic<CBuildingConstructionHUD>();
		m_ForeignHarborGUI = CLogicManager.Instance.AddLogic<CForeignHarborGUI>();
		CLogicManager.Instance.AddLogic<CMessageHUD>();
		CLogicManager.Instance.AddLogic<CMessageHUDExtended>();
		m_invitestatus = FindElement("GuiTextBox_invite");
		CHarborManager.Instance.HarborNameChanged += HarborNameChanged;
		HarborNameChanged(CHarborManager.Instance.HarborName);

		SyncResourceTextFields();
		InitSettingsSounds();

		CPreferencesManager.Instance.SoundMuteChanged += OnSoundMuteChanged;
		CPreferencesManager.Instance.MusicMuteChanged += OnMusicMuteChanged;
		CPreferencesManager.Instance.AmbientMuteChanged += OnAmbientMuteChanged;

		CGuiManager.Instance.OnResolutionChanged += OnResolutionChanged;

		CUserInfoManager.Instance.GetAvatarImageAsync(OnGetAvatarImage);
		
		SetAchievementButtonStatus(false);
		CAchievementManager.Instance.OnAchievementCompleted += OnAchievementDone;
	}

	public void Reset()
	{
		m_sPlayerQuestList.Clear();
	}

	private void OnGetAvatarImage(Texture _avatarImage)
	{
		if (_avatarImage != null)
		{
			CGuiElement avatarElement = FindElement("ImgAvatar");
			CDralaviaDebug.Assert(avatarElement != null, "ImgAvatar missing!");
			Renderer renderer = avatarElement.renderer;
			renderer.material.mainTexture = _avatarImage; 
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		
		Reset ();
		foreach(CRTypes.EResourceType type in Enum.GetValues(typeof(CRTypes.EResourceType)))
		{
			if(m_sResourceTextBoxes.ContainsKey(type))
				m_sResourceTextBoxes[type] = null;
			if(m_sResourceTweeners.ContainsKey(type) && m_sResourceTweeners[type] != null)
			{
				HOTween.Kill(m_sResourceTweeners[type]);
				m_sResourceTweeners[type] = null;
			}
		}
		
		m_FriendsList.DeInit();
		if (CGuiManager.Instance != null) {
			CGuiManager.Instance.OnResolutionChanged -= OnResolutionChanged;
		}
		if (CHarborManager.Instance != null) {
			CHarborManager.Instance.HarborNameChanged -= HarborNameChanged;
		}
		if (CPreferencesManager.Instance != null)
		{
			CPreferencesManager.Instance.SoundMuteChanged -= OnSoundMuteChanged;
			CPreferencesManager.Instance.MusicMuteChanged -= OnMusicMuteChanged;
			CPreferencesManager.Instance.AmbientMuteChanged -= OnAmbientMuteChanged;
		}
		currentInstance = null;
		
		if (CAchievementManager.Instance != null && CAchievementManager.Instance.OnAchievementCompleted != null)
		{
			CAchievementManager.Instance.OnAchievementCompleted -= OnAchievementDone;
		}
	}

	private void InitResourceEntries()
	{
		CRTypes.EResourceType type;
		m_sResourceTextBoxes[CRTypes.EResourceType.FP] = FindElement("TB_PlayerFP") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.XP] = FindElement("TB_PlayerXP") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.RC] = FindElement("TB_RC") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.VC] = FindElement("TB_VC") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.ENERGY] = FindElement("TB_Energy") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.WOOD] = FindElement("TB_Wood") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.COAL] = FindElement("TB_Coal") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.ORE] = FindElement("TB_Ore") as CGuiTextBox;
		m_sResourceTextBoxes[CRTypes.EResourceType.OIL] = FindElement("TB_Oil") as CGuiTextBox;
		
		foreach(CRTypes.EResourceType resourceType in m_sResourceTextBoxes.Keys)
		{
			type = resourceType;
			this.GetType().GetProperty(type.ToString()).SetValue(this, 0, null);
			m_sResourceTweeners[type] = null;
		}
	}
	
	public void SetVisitModeEnabled(bool _enabled)
	{
		m_sFriendshipInfo.Enabled = _enabled;
		m_sFriendshipInfo.RenderActive = _enabled;
		
		m_sPlayerInfo.Enabled = !_enabled;
		m_sPlayerInfo.RenderActive = !_enabled;
		
		m_ForeignHarborGUI.SetVisible(_enabled);
		CGuiElement actionElements = FindElement("ActionElements");
		actionElements.RenderActive = !_enabled;
		actionElements.Enabled = !_enabled;

		CGuiElement bg = FindElement("HarborTitleBg");
		if(bg != null)
		{
			bg.RenderActive = _enabled;
			bg.Enabled = _enabled;
		}
		CGuiElement profile = FindElement("Profile");
		if(profile != null)
		{
			profile.RenderActive = !_enabled;
			profile.Enabled = !_enabled;
		}
		CGuiElement titleBg = FindElement("HarborTitleBg");
		if(titleBg != null)
		{
			titleBg.Enabled = !_enabled;
		}

		m_sPlayerQuestList.RenderActive = !_enabled;
		m_sPlayerQuestList.Enabled = !_enabled;
		
		m_sEnergyInfo.RenderActive = !_enabled;
		m_sEnergyInfo.Enabled = !_enabled;
		
		m_sFriendshipEnergyInfo.RenderActive = _enabled;
		m_sFriendshipEnergyInfo.Enabled = _enabled;
	}
	
	public void SetOverheadElementsVisible(bool _visible)
	{
		m_RootOverheadButtons.RenderActive = _visible;
		m_RootOverheadButtons.Enabled = _visible;
	}
	
	public void SetOverheadProgressBarsVisible(bool _visible)
	{
		m_RootOverheadProgressBars.RenderActive = _visible;
		m_RootOverheadProgressBars.Enabled = _visible;
	}

	public void AddOverheadElement(CGuiElement _element)
	{
		_element.SetParent(m_RootOverheadButtons);
		
		CUnityUtils.SetLayerRecursive(_element.gameObject, GuiScreens[0].Layer);
	}
	
	public void AddOverheadProgressBar(MelveLio.CGuiTimeProgressBar _element)
	{
		_element.SetParent(m_RootOverheadProgressBars);
		
		CUnityUtils.SetLayerRecursive(_element.gameObject, GuiScreens[0].Layer);
	}
	
	public void AddClaimIcon(CClaimIcon2 aClaimIcon, Vector3 aSpawnPosition)
	{
		CIsoPositionSyncer positionSyncer = aClaimIcon.button.GetComponent<CIsoPositionSyncer>();
		positionSyncer.syncToPosition = aSpawnPosition;
		positionSyncer.Sync();
		aClaimIcon.button.Priority = 1f; // focus top
		aClaimIcon.transform.parent = m_RootClaimIcons.transform;	
		CUnityUtils.SetLayerRecursive(aClaimIcon.gameObject, GuiScreens[0].Layer);

		mClaimIcons.Add(aClaimIcon);

		aClaimIcon.PlayJumpAnim();
	}

	public void RemoveClaimIcon(CClaimIcon2 aClaimIcon)
	{
		if (mRemoveClaimIcons == null)
		{
			mRemoveClaimIcons = new List<CClaimIcon2>();
		}
		mRemoveClaimIcons.Add(aClaimIcon);
	}

	public void ClaimAllClaimIcons()
	{
		for (int i = 0; i < mClaimIcons.Count; ++i)
		{
			mClaimIcons[i].Claim(true);
		}
	}
	
	public override void OnUpdate()
	{
		Profiler.BeginSample("m_FriendsPopup");
		if(m_FriendsPopup != null)
		{
			m_FriendsPopup.Update(CUtils.DeltaTime);
			if(m_FriendsPopup.IsActive() == true)
			{
				m_FriendsPopup.PopupRoot.ScreenUpdate();
				m_FriendsPopup.PopupRoot.ScreenPostUpdate(m_FriendsPopup.PopupRoot.GetParent());
			} else {
				base.OnUpdate(); // normal HUD
			}
		}
		Profiler.EndSample();
		Profiler.BeginSample("m_SocialPopup");
		if (m_SocialPopup != null)
		{
			m_SocialPopup.Update(CUtils.DeltaTime);
		}
		Profiler.EndSample();
		Profiler.BeginSample("Update Rest");
		
		if(m_LevelPanel != CPlayerManager.Instance.Level)
		{
			m_LevelPanel = CPlayerManager.Instance.Level;
			m_sLevelTextBox.Text = m_LevelPanel.ToString();
		}
		if(m_FriendshipLevelPanel != CPlayerManager.Instance.FriendshipLevel)
		{
			m_FriendshipLevelPanel = CPlayerManager.Instance.FriendshipLevel;
			m_sFPLevelTextBox.Text = m_FriendshipLevelPanel.ToString();
		}

		UpdateRadarSign();
		Profiler.EndSample();
	}
	
	private float m_SinceLastUpdate = (float)0.0;
	
	private void UpdateRadarSign()
	{
		m_SinceLastUpdate += CUtils.DeltaTime;
		if(m_SinceLastUpdate < 3f)
		{
			return;
		}
		m_SinceLastUpdate = (float)0.0;
		
		CEntityManager entityManager = CEntityManager.Instance;
		
		bool bFound = false;
		
		for(int i = 0; i < entityManager.GetNumShips(); ++i)
		{
			CEntityShip ship = entityManager.GetShip(i);
			if(ship.IsReadyToEnterHarbor())
			{
				bFound = true;
				break;
			}
		}
		
		m_sRadarActive.RenderActive = bFound;
		m_sRadarActive.Enabled = bFound;
	}
	
	private void UpdateOverheadButtonsPositionProgress()
	{
		for (int i = 0; i < mClaimIcons.Count; ++i)
		{
			CClaimIcon2 clIc = mClaimIcons[i];
			if (clIc.markedForRemoval)
			{
				RemoveClaimIcon(clIc);
			} else {
				if (clIc.claimed && clIc.transform.parent == m_RootClaimIcons.transform) {
					clIc.transform.parent = m_RootClaimIconsFront.transform;
				}
			}
		}
		if (mRemoveClaimIcons != null)
		{
			for (int i = 0; i < mRemoveClaimIcons.Count; ++i)
			{
				mClaimIcons.Remove(mRemoveClaimIcons[i]);
				UnityEngine.Object.Destroy(mRemoveClaimIcons[i].gameObject);
			}
			mRemoveClaimIcons = null;
		}
	}

	public override void PostUpdate()
	{
		base.PostUpdate();

		UpdateOverheadButtonsPositionProgress();
	}
	
	// Handles any reaction on GUI button clicks.
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		if(_EventIdentifier == "BtnProfile")
		{
			CLogicManager.Instance.AddLogicExclusive<CProfileMenu>();
		} else if (_EventIdentifier == "addEnergy") {
			ShowRefillEnergyWithRCDialog();
		} else if (_EventIdentifier == "addCoins") {
			HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();
		} else if (_EventIdentifier == "addVC") {
			ShowTradeRCToVCDialog();
		}
		
		if(OnOverheadProgressBarButtonReleased(_Button) == true)
		{
			return;
		}
		if(OnOverheadButtonReleased(_Button) == true)
		{
			return;
		}
		if(_EventIdentifier == "BtnSocial") {
			bool active = m_SocialPopup.IsActive();
			if (active) {
				m_SocialPopup.Deactivate();
			} else {
				m_SocialPopup.Activate(null);
			}
		} else if(_EventIdentifier == "BtnBuild") {
			CLogicQueueManager.Instance.QueueLogic<CGuiShopMenu>();
		} else if(_EventIdentifier == "BtnMaps") {
			CLogicQueueManager.Instance.QueueLogic<CMapSelectLogic>();
		} else if(_EventIdentifier == "BtnRadar") {
			CLogicQueueManager.Instance.QueueLogic<CGuiLogicShipMenu>();
		} else if(_EventIdentifier == "BtnInventory") {
			InventoryMenuParams.SelectedTab = "Collection";
			CLogicQueueManager.Instance.QueueLogic<InventoryMenu>();
			
			SetInventoryButtonStatus(false);
		} else if(_EventIdentifier == "BtnAchievement") {
			CLogicQueueManager.Instance.QueueLogic<CGuiAchievements>();
			SetAchievementButtonStatus(false);
		} else if(_EventIdentifier == "BtnChange") {
			if (CEntityManager.Instance.EditModeEnabled == true) {
				CEntityManager.Instance.DisableEditMode();
			} else {
				CEntityManager.Instance.EnableEditMode();
			}
		} else if(_EventIdentifier == "LogoutBtn") {
			if(CUserInfoManager.Instance.IsAnonymous == true) {
				CSollafenLinkAccountProcedureManager.Instance.ShowLinkAccountDialog(true);
			} else {
				CExternalInterfaceManager.Instance.ShowLogoutDialog();
			}
		} else if(_EventIdentifier == "ZoomInBtn") {
			CCamera2DSmooth.Instance.OrthoSizeTargetValue -= 300f;
		} else if(_EventIdentifier == "ZoomOutBtn") {
			CCamera2DSmooth.Instance.OrthoSizeTargetValue += 300f;
		} else if(_EventIdentifier == "SFXBtn") {
			CPreferencesManager.Instance.SoundMuted = !CPreferencesManager.Instance.SoundMuted;
		} else if(_EventIdentifier == "SndBtn") {
			CPreferencesManager.Instance.MusicMuted = !CPreferencesManager.Instance.MusicMuted;
		} else if (_EventIdentifier == "AmbientBtn") {
			CPreferencesManager.Instance.AmbientMuted = !CPreferencesManager.Instance.AmbientMuted;
		} else if (_EventIdentifier == "FullScreenBtn") {
			SetFullscreenEnabled(!Screen.fullScreen);
		} else if (_EventIdentifier == "MapHitTestBtn") {
			CDralaviaDebug.Log ("background clicked");
		} else if (_EventIdentifier == "BtnCloseFriendActions") {
			CloseFriendActionBar();
		} else if (_EventIdentifier == "BtnVisit") {
			MelveLio.CGuiFriendsElement friend = m_FriendsPopup.GetFriendElement();
			if (friend != null && friend.Friend != null) {
				ClaimAllClaimIcons();
				CGameLogic.currentInstance.VisitForeignHarbor (friend.Friend);
			}
			CloseFriendActionBar();
		} else if (_EventIdentifier == "BtnRemoveFriend") {
			MelveLio.CGuiFriendsElement friend = m_FriendsPopup.GetFriendElement();
			if (friend != null && friend.Friend != null) {
				friend.ProcessRemoveFriend();
			}
			CloseFriendActionBar();
		} else {
			m_FriendsList.OnGuiButtonReleased(_Button, _EventIdentifier);
		}
	}
	
	private static int s_iDefaultWidth = -1;
	private static int s_iDefaultHeight = -1;
	
	public void SetFullscreenEnabled(bool _bEnabled)
	{
		if (s_iDefaultWidth < 0) {
			CDralaviaDebug.LogWarning("Switching to fullscreen => storing default resolution: " + Screen.width + "x" + Screen.height);
			s_iDefaultWidth = Screen.width;
			s_iDefaultHeight = Screen.height;
		}
		if (s_iDefaultWidth > 0) {
			if (_bEnabled == false) {
				CDralaviaDebug.LogWarning ("Switching to windowed => " + s_iDefaultWidth + "x" + s_iDefaultHeight);
				Screen.SetResolution (s_iDefaultWidth, s_iDefaultHeight, false);
			} else {
				CDralaviaDebug.LogWarning ("Switching to fullscreen => " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);

				Resolution targetResolution = Screen.currentResolution;

				Screen.SetResolution (targetResolution.width, Screen.currentResolution.height, true);
			}
		}
	}
	
	public bool IsFullscreenEnabled()
	{
		return Screen.fullScreen != false;
	}
	
	private bool OnOverheadButtonReleased(CGuiButton a)
	{
		CIsoPositionSyncer posSync = a.GetComponent<CIsoPositionSyncer>();
		if(posSync == null) {
			if(a.GetParent() != null) {
				posSync = a.GetParent().GetComponent<CIsoPositionSyncer>();
			}
		}
		if(posSync != null && posSync.syncToEntity != null)
		{
			// Pass the event key down to the stationary's visual representation
			posSync.syncToEntity.Visual.OnOverheadButtonPressed(a.EventIdentifier);
			return true;
		}
		return false;
	}
	
	private bool OnOverheadProgressBarButtonReleased(CGuiButton a)
	{
		CClaimIcon2 claimIcon = a.GetComponent<CClaimIcon2>();
		if (claimIcon != null) {
			claimIcon.Claim(false);
			return true;
		}
		return false;
	}

	private void OnAttackHarborButtonPressed()
	{
		
	}
	
	private void OnFinishUpgradeDialogButtonPressed(CEntityStationary a)
	{
		
	}

	private void OnResolutionChanged()
	{
		float minSize = CRStaticDataManager.Instance.GetInt("MinOrthoSize");
		float maxSize = CRStaticDataManager.Instance.GetInt("MaxOrthoSize");
		float targetSize = CCamera2DSmooth.Instance.OrthoSizeTargetValue;

		maxSize *= CGuiManager.Instance.TargetGuiScalingFactor.x;
		targetSize *= CGuiManager.Instance.TargetGuiScalingFactor.x;

		CCamera2DSmooth.Instance.SetManualOrthoSize(minSize, maxSize);
		CCamera2DSmooth.Instance.OrthoSizeTargetValue = targetSize;
	}

	private void UpdateMouseOverMenu()
	{
		Vector3 pos = GuiScreens[0].camera.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(GuiScreens[0].camera, CInputManager.Instance.InputClickPosition));
		m_sMouseOverGui = false;
		for(int i = 0; i < m_aMouseOverButtons.Count; ++i)
		{
			if(m_aMouseOverButtons[i].Enabled && m_aMouseOverButtons[i].RenderActive && m_aMouseOverButtons[i].HitTestWorldCoords(pos))
			{
				m_sMouseOverGui = true;
				break;
			}
		}
	}

	private void ActivateSettingsScript()
	{
		if (!m_bShowSettingsAtCenter)
		{
			m_sSettingsBg.transform.position = m_sTargetPos.transform.position;
			m_bShowSettingsAtCenter = true;
		}
	}
	
	private void DeactivateSettingsScript()
	{
		if (m_bShowSettingsAtCenter)
		{
			m_sSettingsBg.transform.position = m_sStartPos.transform.position;
			m_bShowSettingsAtCenter = false;
		}
	}

	public void ShowRefillEnergyWithRCDialog()
	{
		int energyDiff = CPlayerManager.Instance.EnergyMax - CPlayerManager.Instance.Energy;
		if (energyDiff > 0) {
			int rcAmount = CFormulas.GetBuyEnergyInstantRCValue (energyDiff);
			CRCBuyRequestDialogParams dialogParams = new CRCBuyRequestDialogParams();
			dialogParams.identifier = "RefillEnergyWithRCDialog";
			dialogParams.descLocaId = 10151;
			dialogParams.DescriptionLocaParams = new object[1] {rcAmount};
			dialogParams.rc = rcAmount;
			
			CRCBuyRequestDialog rcBuyRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(dialogParams);
			rcBuyRequestDialog.delegateDialogResult += OnRCBuyRequestDialogResult;
		} else {
			CLogicQueueManager.Instance.QueueLogic<CDialog>(new CRDialogIds ("EnergyCompletelyFilled", 10000, 10152));
		}
	}
	
	private void OnRCBuyRequestDialogResult(CRCBuyRequestDialogResult a)
	{
		if (a.identifier == "RefillEnergyWithRCDialog") {
			int energyDiff = CPlayerManager.Instance.EnergyMax - CPlayerManager.Instance.Energy;
			if (energyDiff == 0) {
				return;
			}
			if (a.yesPressed == true) {
				CResourceTable resourceTable = new CResourceTable();
				resourceTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, a.rcPrice));
				CResourceTable lackingResources = CPlayerManager.Instance.CheckResources(resourceTable);
				if(lackingResources.HasRows())
				{
					CDialogHelper.ShowLackingResourcesDialog(lackingResources);
					return;
				}
				else
				{
					CPlayerManager.Instance.ConsumeResources(resourceTable, new CResourceKPI(EKPIReason.REASON_REFILL_ENERGY));
					CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, CPlayerManager.Instance.EnergyMax - CPlayerManager.Instance.Energy, true, new CResourceKPI(EKPIReason.REASON_REFILL_ENERGY));
				}
			}
		}
	}
	
	public void ShowTradeRCToVCDialog()
	{
		CTradeRCToVCDialog dlg = CLogicManager.Instance.AddLogicExclusive<CTradeRCToVCDialog>(new CLogicParams{ m_Identifier = "TradeRCToVC" });
		dlg.delegateDialogResult += OnTradeRCToVCDialogResult;
	}
	
	private void OnTradeRCToVCDialogResult(CTradeRCToVCDialogResult a)
	{
		if(a.identifier != "TradeRCToVC")
		{
			return;
		}
		if(a.yesPressed == true)
		{
			CDralaviaDebug.Log ("OnTradeRCToVCDialogResult YesPressed: " + a.rcAmount + "->" + a.vcAmount);
			CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, a.vcAmount, true, new CResourceKPI(EKPIReason.REASON_TRADE_RC_To_VC));
			CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.RC, -a.rcAmount, true, new CResourceKPI(EKPIReason.REASON_TRADE_RC_To_VC));
		}
	}
	
	// Harbor Name stuff
	public void HarborNameChanged(string newName)
	{
		m_invitestatus.GetComponent<CGuiTextComponent>().Text = newName;
		if (CHarborManager.Instance.HarborName != newName) {
			CHarborManager.Instance.HarborName = newName;
		}
	}
	
	public void SetLevelXPBarPercentage(float _percentLevelDone)
	{
		m_ProgressBarXP.SetValueNormalized(_percentLevelDone);
	}
	
	public void SetLevelFPBarPercentage(float _percentLevelDone)
	{
		m_ProgressBarFP.SetValueNormalized(_percentLevelDone);
	}
	
	public void ResetEnergyBarPercentage()
	{
		if (m_sEnergyBarTween != null) {
			HOTween.Complete (m_sEnergyBarTween);
			HOTween.Kill (m_sEnergyBarTween);
			m_sEnergyBarTween = null;
		}
		EnergyProgessBarPercentage = 1.0f;
		m_EnergyTimeLabel.Enabled = false;
		m_EnergyTimeLabel.RenderActive = false;
	}
	
	public void SetEnergyBarPercentage(float _percentDone)
	{
		EnergyProgessBarPercentage = _percentDone;
	}
	
	public void SetEnergyBarTimeLeft(SRTimeSpan _timeLeft, SRTimeSpan _respawnInterval)
	{
		m_EnergyTimeLabel.Text = _timeLeft.GetTimeString();
		bool shouldBeVisible = _timeLeft.SecondsTotal > 0;
		m_EnergyTimeLabel.Enabled = shouldBeVisible;
		m_EnergyTimeLabel.RenderActive = shouldBeVisible;
	}
	
	public float EnergyProgessBarPercentage
	{
		get { return m_EnergyProgessBarPercentage; }
		
		set {
			m_ProgressBarEnergy.SetValueNormalized(value);
			m_EnergyProgessBarPercentage = value;
		}
	}

	public float FPEnergyProgessBarPercentage
	{
		get { return mFPEnergyProgessBarPercentage; }
		
		set {
			m_ProgressBarFriendshipEnergy.SetValueNormalized(value);
			mFPEnergyProgessBarPercentage = value;
		}
	}

	public void ShowNumHelpActions(int _curNumHelpActions, int _maxNumHelpActions)
	{
		FPEnergyProgessBarPercentage = (float)_curNumHelpActions / (float)_maxNumHelpActions;
		m_FriendshipEnergyLabel.Text = _curNumHelpActions.ToString() + "/" + _maxNumHelpActions.ToString();
	}

	public void SyncResourceTextFields()
	{
		CRTypes.EResourceType type;
		CDralaviaDebug.Assert(CPlayerManager.Instance != null, "CPlayerManager is not yet instantiated.");
		foreach(CRTypes.EResourceType resourceType in m_sResourceTextBoxes.Keys)
		{
			type = resourceType;
			int value = CPlayerManager.Instance.GetResourceAmount(type);
			this.GetType().GetProperty(type.ToString()).SetValue (this, value, null);
			if (m_sResourceTweeners[type] != null) {
				HOTween.Kill (m_sResourceTweeners[type]);
				m_sResourceTweeners[type] = null;
			}
		}
		m_ProgressBarXP.SetValueNormalized(CPlayerManager.Instance.GetXPPercentLevelDone());
		m_ProgressBarFP.SetValueNormalized(CPlayerManager.Instance.GetFPPercentLevelDone());
	}

	public CGuiElement GetResourceGuiElement(CRTypes.EResourceType _type)
	{
		switch(_type)
		{
		case CRTypes.EResourceType.COLLECTABLE:
			return buttonInventory;
		default:
			if(m_sResourceTextBoxes.ContainsKey(_type))
			{
				return m_sResourceTextBoxes[_type];
			}
			return null;
		}
	}
	
	public void OpenFriendActionBar(MelveLio.CGuiFriendsElement _Friend)
	{
		if(m_FriendsPopup != null) {
			m_FriendsPopup.Activate(_Friend);
		}
	}
	
	public void CloseFriendActionBar()
	{
		if(m_FriendsPopup != null) {
			m_FriendsPopup.SetTargetObject(null);
			m_FriendsPopup.Deactivate();
		}
	}
	
	public void AdjustResourceAmount(CRTypes.EResourceType aType, int aValue)
	{
		if(!m_sResourceTextBoxes.ContainsKey(aType))
		{
			CDralaviaDebug.LogWarning("We have no text box for resource " + aType);
			return;
		}
		if (m_sResourceTweeners[aType] != null) {
			HOTween.Kill(m_sResourceTweeners[aType]);
			m_sResourceTweeners[aType] = null;
		}
		int actualNewValue = CPlayerManager.Instance.GetResourceAmount(aType);
		int diff = actualNewValue - m_sResourceValues[aType];
		if(diff == 0)
		{
			return;
		}
		myNewValues[aType] = actualNewValue;
		TweenParms parms = new TweenParms().Prop(aType.ToString(), new PlugInt(actualNewValue, EaseType.EaseOutExpo, false)).OnComplete(OnResourceUpdateComplete, aType);
		m_sResourceTweeners[aType] = HOTween.To(this, 1.5f, parms);
	}
	
	private void OnResourceUpdateComplete(TweenEvent e)
	{
		if(e.parms.Length == 0)
		{
			return;
		}
		CRTypes.EResourceType type = (CRTypes.EResourceType)e.parms[0];
		int val = CPlayerManager.Instance.GetResourceAmount(type);
		this.GetType().GetProperty(type.ToString()).SetValue(this, val, null);
	}
	
	public CGuiButton sfxButton {
		get {
			return m_SFXButton;
		}
	}

	public CGuiButton musicButton {
		get {
			return m_BGMusicButton;
		}
	}

	public CGuiButton ambientButton {
		get {
			return m_AmbientButton;
		}
	}
	
	private void InitSettingsSounds()
	{
		bool isMobileVersion = false;
		#if UNITY_IPHONE || UNITY_ANDROID
		isMobileVersion = true;
		#endif
		
		CGuiElement scriptMain = FindElement("SettingsElement");
		scriptMain.Enabled = isMobileVersion == false;
		scriptMain.RenderActive = isMobileVersion == false;
		
		CGuiElement scriptMobile = FindElement("MOBILESettingsElement");
		scriptMobile.Enabled = isMobileVersion == true;
		scriptMobile.RenderActive = isMobileVersion == true;
		
		CGuiElement script = isMobileVersion == false ? scriptMain : scriptMobile;
		
		m_AmbientButton = CUnityUtils.FindScript<CGuiButton>(script.gameObject, "AmbientButton");
		m_BGMusicButton = CUnityUtils.FindScript<CGuiButton>(script.gameObject, "SndButton");
		m_SFXButton = CUnityUtils.FindScript<CGuiButton>(script.gameObject, "SFXButton");
		
		sfxButton.Selected = CPreferencesManager.Instance.SoundMuted;
		musicButton.Selected = CPreferencesManager.Instance.MusicMuted;
		ambientButton.Selected = CPreferencesManager.Instance.AmbientMuted;
	}
	
	private void OnSoundMuteChanged(bool a)
	{
		sfxButton.Selected = a;
	}

	private void OnMusicMuteChanged(bool a)
	{
		musicButton.Selected = a;
	}

	private void OnAmbientMuteChanged(bool a)
	{
		ambientButton.Selected = a;
	}
	
	public int FP
	{
		get { return m_sResourceValues[CRTypes.EResourceType.FP]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.FP] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.FP] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.FP].Text = value.ToString();
			}
		}
	}
	
	public int XP
	{
		get { return m_sResourceValues[CRTypes.EResourceType.XP]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.XP] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.XP] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.XP].Text = value.ToString();
			}
		}
	}
	
	public int RC
	{
		get { return m_sResourceValues[CRTypes.EResourceType.RC]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.RC] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.RC] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.RC].Text = value.ToString();
			}
		}
	}
	
	public int VC
	{
		get { return m_sResourceValues[CRTypes.EResourceType.VC]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.VC] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.VC] != null)
			{
				CGuiTextBox textBox = m_sResourceTextBoxes[CRTypes.EResourceType.VC];
				textBox.Text = value.ToString();
				float scale = value <= 999999 ? 1.0f : 0.8f;
				Vector3 textBoxScale = textBox.transform.localScale;
				textBoxScale.x = textBoxScale.y = textBoxScale.z = scale;
				textBox.transform.localScale = textBoxScale;
			}
		}
	}
	
	public int WOOD
	{
		get { return m_sResourceValues[CRTypes.EResourceType.WOOD]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.WOOD] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.WOOD] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.WOOD].Text = value.ToString();
			}
		}
	}
	
	public int COAL
	{
		get { return m_sResourceValues[CRTypes.EResourceType.COAL]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.COAL] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.COAL] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.COAL].Text = value.ToString();
			}
		}
	}
	
	public int ORE
	{
		get { return m_sResourceValues[CRTypes.EResourceType.ORE]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.ORE] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.ORE] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.ORE].Text = value.ToString();
			}
		}
	}
	
	public int OIL
	{
		get { return m_sResourceValues[CRTypes.EResourceType.OIL]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.OIL] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.OIL] != null)
			{
				m_sResourceTextBoxes[CRTypes.EResourceType.OIL].Text = value.ToString();
			}
		}
	}
	
	public int ENERGY
	{
		get { return m_sResourceValues[CRTypes.EResourceType.ENERGY]; }
		set {
			m_sResourceValues[CRTypes.EResourceType.ENERGY] = value;
			if(m_sResourceTextBoxes[CRTypes.EResourceType.ENERGY] != null)
			{
				int maxEnergy = 0;
				if (CPlayerManager.Instance != null) {
					maxEnergy = CPlayerManager.Instance.EnergyMax;
				}
				m_sResourceTextBoxes[CRTypes.EResourceType.ENERGY].Text = value.ToString() + "/" + maxEnergy;
			}
		}
	}

	public void SetAchievementButtonStatus(bool _active)
	{
		if (m_AchievementActiveImage == null) 
		{
			CGuiButton button = FindElement("GuiButton_Achievments") as CGuiButton;
			m_AchievementActiveImage = CUnityUtils.FindScript<CGuiImage>(button.gameObject, "BullsEye_active");
		}
		if (m_AchievementActiveImage.RenderActive != _active)
		{
			CDralaviaDebug.Log("SetAchievementButtonStatus "+ _active);
			m_AchievementActiveImage.RenderActive = _active;
			m_AchievementActiveImage.Enabled = _active;
		}
	}

	public void OnAchievementDone(CAchievement _achieve)
	{
		SetAchievementButtonStatus(true);
		CMessageHUDObject outObj = new CMessageHUDObject(MessageHUDType.ACHIEVEMENT, MessageHUDBehaviour.QUEUED);
		outObj.Headline = CDralaviaLocaManager.GetInstance().Get(700000);
		outObj.Message = CDralaviaLocaManager.GetInstance().Get(_achieve.TitleLocaId);
		outObj.AudioName = "sfx_hud_achievment";
		CMessageHUDExtended.currentInstance.DisplayMessage(outObj);
	}

	public void SetInventoryButtonStatus(bool _active)
	{
		if (m_InventoryActiveImage == null) 
		{
			CGuiButton button = FindElement("GuiButton_Inventory") as CGuiButton;
			m_InventoryActiveImage = CUnityUtils.FindScript<CGuiImage>(button.gameObject, "BullsEye_active");
		}
		CDralaviaDebug.Log("SetInventoryButtonStatus "+ _active);
		m_InventoryActiveImage.RenderActive = _active;
		m_InventoryActiveImage.Enabled = _active;
	}
}
