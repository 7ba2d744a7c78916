using UnityEngine;
using HarborMaster;

/// <summary>
/// Game logic for game example scene
/// </summary>
public class CGameLogic : CLogicBase
{
	protected CGameLogicParams	m_Params;

    private CRLoadingScreen loadingScreen;

    private bool m_LoadupAfterSignInComplete = false;
	private bool m_UpdatingEnabled = false;

    private HarborMaster.CDailyLoginBonusData m_DailyLoginData = new HarborMaster.CDailyLoginBonusData();

    private int m_HarborLoadupDelay = -1;
    private int m_RestoreOwnHarborDelay = -1;
    private int m_ReloadGameDataDelay = -1;
    private float m_InitialQuestRuntime = 45f;

    private HarborMaster.Friend m_visitedFriend;
    private CSerializedGame m_bufferedOwnHarbor;
	
	public const float ATMO_SEAGUL_INTERVAL_SECONDS = 4*60f;
	public const float MUSIC_INTERVAL_SECONDS = 141.59999f;
	
	private float	m_fTimerMusic;
	private Vector2 m_minCamBorder,m_maxCamBorder;

    private GameObject[]   m_decorationObjects;
    	
	public CGameLogic() : base()
	{
		Scene = "Terrain";
	}

	public CGameLogicParams	Params
	{
		get { return m_Params; }
	}

    public bool LoadupAfterSignInComplete
    {
        get { return m_LoadupAfterSignInComplete; }
    }

	public bool updatingEnabled
	{
		get { return m_UpdatingEnabled; }
		set { m_UpdatingEnabled = value; }
	}

    public HarborMaster.CDailyLoginBonusData dailyLoginData { get { return m_DailyLoginData; } }
	
	// called once after construction of logic
    public override void OnPostConstruct()
    {
        base.OnPostConstruct();

        // instantiate main gui (and remember existance in variable)
        CLogicManager.Instance.AddLogic<CMainGUI>();
    }
 
    // called once after construction with params
    public override void OnParams( CLogicParams _Params )
    {
        base.OnParams( _Params );

        m_Params = _Params as CGameLogicParams;
    }
 
    // called once on game logic start, after ParentChanged has been called
    public override void OnStart()
    {
        base.OnStart();

        loadingScreen = CLogicManager.Instance.GetLogic<CRLoadingScreen>();
        
        m_HarborLoadupDelay = 15;
				
		m_fTimerMusic = 0;

        CAudioManager.Instance.Play("sfx_ambient_2", PlayType.Loop);

        CEntityShip.EntityRootObject = GameObject.Find("Ships");
        CDralaviaDebug.Assert(CEntityShip.EntityRootObject != null, "Ships root object not found in scene!");

        CEntityStationary.EntityRootObject = GameObject.Find("Buildings");
        CDralaviaDebug.Assert(CEntityStationary.EntityRootObject != null, "Buildings root object not found in scene!");

        SetupWater();

        SetupDecoration();
        
        // Calculate camera borders for the initial grid level...
        CalculateCameraBorders(0);

        // Setup camera 
        CCamera2DSmooth.Instance.Activate(m_minCamBorder, m_maxCamBorder, CameraType.RtsCam, CRStaticDataManager.Instance.GetInt("MaxOrthoSize"));
        CCamera2DSmooth.Instance.ScrollingFreezeYActive = false;
        CCamera2DSmooth.Instance.ScrollingPlane = new Plane(new Vector3(0f, 1f, 0f), new Vector3(0f, 1287f, 0f));
        CCamera2DSmooth.Instance.SetManualOrthoSize(CRStaticDataManager.Instance.GetInt("MinOrthoSize"), CRStaticDataManager.Instance.GetInt("MaxOrthoSize"));
        CCamera2DSmooth.Instance.SmoothScrollingEnabled = true;
        CCamera2DSmooth.Instance.ScrollStiffness = 5f;
        CCamera2DSmooth.Instance.camera.transparencySortMode = TransparencySortMode.Orthographic;
        CCamera2DSmooth.Instance.SetCameraPosition(new Vector2(4450f, 7650f));

        // Setup input
        CInputManager.Instance.EnableScrolling = true;
        CInputManager.Instance.EnableZoom = true;
        CInputManager.Instance.ExclusiveClickOrScrolling = false;
        
        CEntityManager.Instance.InitTerrain();
        CEntityManager.Instance.DeserializeGridFlags();
        
        // Register game logic for change of harbor grid level...
        CHarborManager.Instance.GridLevelChanged += OnHarborGridLevelChanged;

        // Register game logic for quest validation when a quest has ended
        CQuestManager.Instance.OnQuestEnded += HandleOnQuestEnded;
        
        CPlayerManager.Instance.delegateHarborValuesChanged += SyncGUIResourceValue;

        CQuestManager.Instance.SetQuestUpdatesEnabled(false);
        
        if (m_Params != null)
        {
            if (m_Params.signInData != null)
            {
                OnGetSignInDataSuccess(m_Params.signInData);
            }
        }
        m_UpdatingEnabled = true;
        currentInstance = this;

   	}

    public static CGameLogic currentInstance;
    
    // called once on game logic end
    public override void OnEnd()
    {
		CAudioManager.Instance.Stop("HW_Background_Music_Scribble1");
        CAudioManager.Instance.Stop("sfx_ambient_2");

        if (CHarborManager.Instance != null)
        {
            CHarborManager.Instance.GridLevelChanged -= OnHarborGridLevelChanged;
        }

        if( CQuestManager.Instance != null)
        {
            CQuestManager.Instance.OnQuestEnded -= HandleOnQuestEnded;
        }
        
        if (CPlayerManager.Instance != null)
        {
            CPlayerManager.Instance.delegateHarborValuesChanged -= SyncGUIResourceValue;
        }

        // Disable updating of core managers
        SetUpdatingCoreManagersEnabled(false);

        CEntityStationary.EntityRootObject = null;
        CEntityShip.EntityRootObject = null;

        if (CEntityManager.Instance != null)
        {
            CEntityManager.Instance.DeInitTerrain();    
        }

        currentInstance = null;
        
        base.OnEnd();
    }
    
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!m_UpdatingEnabled)
            return;

        if (m_RestoreOwnHarborDelay > 0)
        {
            m_RestoreOwnHarborDelay--;
            
            if (m_RestoreOwnHarborDelay == 0)
            {
                ReturnHarborToOwn();
            }
        }

        if (m_ReloadGameDataDelay > 0)
        {
            m_ReloadGameDataDelay--;

            if (m_ReloadGameDataDelay == 0)
            {
                ReloadGameData();
            }
        }
        
        if (m_HarborLoadupDelay > 0)                    // Delayed Harbor Loadup After Intro GUI disappear
        {
            m_HarborLoadupDelay--;
            if (m_HarborLoadupDelay == 0)
            {
                loadingScreen.Hide();
                HarborMaster.CGameServiceManager.Instance.updatingEnabled = true;
                HarborMaster.CGameServiceManager.Instance.ResetFramesSinceLastSyncQueueChange();
                SetUpdatingCoreManagersEnabled(true);

                if (!m_LoadupAfterSignInComplete)
				{
					m_LoadupAfterSignInComplete = true;
					HandleLoadupAfterSignInComplete();
				}

                if (m_visitedFriend != null)
                {
                    CVisitManager.Instance.CheckHelpActionLeft(false);
                }
            }
        }

        // If intro GUI is still visible, abort, because we only want GameLogic update to be processed when we visit a harbor...
        if (m_HarborLoadupDelay > 0)
        {
            return;
        }
        
        m_InitialQuestRuntime -= CUtils.DeltaTime;

        if (m_InitialQuestRuntime < 0)
        {
            CAudioManager.Instance.Play("sfx_ambient_1");
            m_InitialQuestRuntime = ATMO_SEAGUL_INTERVAL_SECONDS;
        }
		
        m_fTimerMusic -= CUtils.DeltaTime;
		if(m_fTimerMusic < 0)
		{
			CAudioManager.Instance.Play("HW_Background_Music_Scribble1");
			
			m_fTimerMusic = CGameLogic.MUSIC_INTERVAL_SECONDS;
		}

	}
    
    public override void PostUpdate()
    {
        base.PostUpdate();

        // If we're still in the loading process, abort...
        if (m_HarborLoadupDelay > 0)
        {
            return;
        }
        
        CHMPaymentHandler.Instance.Update();
    }

    private void SyncGUIResourceValue()
    {
        if (CMainGUI.currentInstance != null)
        {
            CMainGUI.currentInstance.SyncResourceTextFields();
        }
    }
    
    private void OnGetSignInDataSuccess(HarborMaster.CSignInData _data)
    {
        m_Params.signInData = _data;

        HarborMaster.CGarageManager.Instance.UpdateLastNotificationDate(new SRDateTime(_data.timeLastLogin));
        
        LoadOwnHarbor(_data.game);
    }
    
    private void ReloadGameData()
    {
        CQuestManager.Instance.ValidateQuestChains();
        CPlayerManager.Instance.SetHarborValuesDirty();
        CalculateOfflineProgress(m_Params.signInData);
    }
    
    private void CalculateOfflineProgress(HarborMaster.CSignInData signInData)
    {
        CPlayerManager.Instance.CalculateOfflineProgress(signInData);
        CHarborManager.Instance.CalculateOfflineProgress(signInData);
        CQuestManager.Instance.CalculateOfflineProgress(signInData);
    }
    
    public void VisitForeignHarbor(HarborMaster.Friend _friend)
    {
        CDralaviaDebug.Log("Visiting harbor of player: " + _friend.Id);

        if (!CQuestManager.Instance.IsTutorialCompleted())
        {
            CRDialogIds dialogParams = new CRDialogIds("cannotVisitDuringTutorial", 10000, 10114);
            CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogParams);
            return;
        }

        // Abort any running edit/delete/spawn activities
        AbortEdits();

        m_visitedFriend = _friend;
        
        loadingScreen.progress = 0f;
        loadingScreen.targetProgress = 0.8f;
        loadingScreen.Show();

        // Disallow updates during deserialization!
        SetUpdatingCoreManagersEnabled(false);

        HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseReceived += OnForeignHarborResponseReceived;
        HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseError += OnForeignHarborResponseError;
        HarborMaster.CGameServiceManager.Instance.RequestForeignHarbor(_friend.Id);   
    }

    public void ReturnToOwnHarbor()
    {
        loadingScreen.progress = 0f;
        loadingScreen.targetProgress = 0.8f;
        loadingScreen.Show();

        AbortEdits();

        // Disallow updates during deserialization!
        SetUpdatingCoreManagersEnabled(false);

        m_RestoreOwnHarborDelay = 2;
    }

    private void AbortEdits()
    {
        if (CEntityManager.Instance.EditModeEnabled)
        {
            if (CEntityManager.Instance.SpawnedEntity != null)
            {
                if (CEntityManager.Instance.SelectedEntity == CEntityManager.Instance.SpawnedEntity)
                {
                    CEntityManager.Instance.RemoveSelectedEntity();
                }
            }

            CEntityManager.Instance.DisableEditMode();
        }

        // Claim all claimable icons...
        CMainGUI.currentInstance.ClaimAllClaimIcons();
    }

    private void OnForeignHarborResponseReceived(HarborMaster.CForeignHarborData _data)
    {
        HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseReceived -= OnForeignHarborResponseReceived;
        HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseError -= OnForeignHarborResponseError;

        CQuestManager.Instance.SetQuestUpdatesEnabled(false);

        // Serialize own harbor to buffer...
        if (!CEntityManager.Instance.isForeignHarborLoaded)
        {
            m_bufferedOwnHarbor = SerializeGameData();
        }

        CHarborManager.Instance.excavatableSpawnEnabled = false;
        CProductionManager.Instance.Clear();
        CProductionManager.Instance.serializationEnabled = false;

        CMainGUI.currentInstance.SetVisitModeEnabled(true);
        HarborMaster.CGameServiceManager.Instance.SetVisitModeEnabled(true);

        if (m_visitedFriend.Id == "0")
        {
            _data.game.harbor.harborName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11);
        }

        CEntityManager.Instance.isForeignHarborLoaded = true;

        LoadForeignHarbor(_data.game);
        CVisitManager.Instance.DeSerialize(_data.visitData);

        CVisitManager.Instance.visitedPlayer = m_visitedFriend;
        CVisitManager.Instance.visitedPlayer.HelpActions = CVisitManager.Instance.numHelpActionsDone;
        CMainGUI.currentInstance.ShowNumHelpActions(CVisitManager.Instance.numHelpActionsLeft, CVisitManager.Instance.maxNumHelpActions);

        // delay loading up of harbor here... 
        m_HarborLoadupDelay = 15;
    }

    private void OnForeignHarborResponseError(int _error)
    {
        HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseReceived -= OnForeignHarborResponseReceived;
        HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseError -= OnForeignHarborResponseError;
        
        m_visitedFriend = null;

        // Enforce additional loading delay...
        m_HarborLoadupDelay = 15;

        CRDialogIds dialogParams = new CRDialogIds("HarborCouldNotBeLoaded", 11200, 11401);
        dialogParams.DescriptionLocaParams = new object[] { _error };
        CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogParams);
    }

    private void ReturnHarborToOwn()
    {
        CDralaviaDebug.Log("Restoring own harbor.");

        CVisitManager.Instance.Clear();

        CEntityManager.Instance.isForeignHarborLoaded = false;
        m_visitedFriend = null;

        CQuestManager.Instance.SetQuestUpdatesEnabled(true);
        RestoreBufferedOwnHarbor(m_bufferedOwnHarbor);
        m_bufferedOwnHarbor = null;

        CHarborManager.Instance.excavatableSpawnEnabled = true;
        CProductionManager.Instance.serializationEnabled = true;

        CMainGUI.currentInstance.SetVisitModeEnabled(false);
        HarborMaster.CGameServiceManager.Instance.SetVisitModeEnabled(false);

        // Disable updates for stuff deliberately not included in foreign harbor data...
        HarborMaster.CGameServiceManager.Instance.updatingEnabled = false;

        // Claim all claimable icons...
        CMainGUI.currentInstance.ClaimAllClaimIcons();

        m_HarborLoadupDelay = 15;
    }
    
    private void HandleLoadupAfterSignInComplete()
    {
        HandleSignInVisitsSummary();

        if (CQuestManager.Instance.IsTutorialCompleted())
        {
            HandleEmailVerification();
            CEffectManager.Instance.ShowEffectFireworks();
            HarborMaster.CGarageManager.Instance.CheckForNewEntitiesAndNotify();
        }

        HandleDailyLoginBonus();
        CNewsManager.GetInstance().Activate();

        CQuestManager.Instance.SetQuestUpdatesEnabled(true);
        // Enable updating after game data load
        HarborMaster.CGameServiceManager.Instance.SetPlayingModeEnabled();
    }

    private void HandleDailyLoginBonus()
    {
        TriggerDailyLoginLevelCheck();
        TriggerDailyLoginBonus();
    }

	private void TriggerDailyLoginLevelCheck()
	{
		m_DailyLoginData = new HarborMaster.CDailyLoginBonusData();
		m_DailyLoginData.bonusAvailable = false;
		m_DailyLoginData.currentBonusLevel = m_Params.signInData.dailyLoginBonusLevel;
		m_DailyLoginData.numDaysOmitted = 0;
		
		bool hasCargoPier = CEntityManager.Instance.FindDockableBuildings<CEntityCargoPier>(CRTypes.EShipSize.ALL, CRTypes.EShipType.ALL).Count > 0;
		bool isTutCompleted = hasCargoPier && CQuestManager.Instance.IsTutorialCompleted();
		
		if (!isTutCompleted)
		{
			CDralaviaDebug.Log("Player is not yet qualified for daily login bonus.");
			CDralaviaDebug.Log("hasCargoPier: " + hasCargoPier + " tutCompleted: " + CQuestManager.Instance.IsTutorialCompleted());
			return;
		}
		
		int dailyLoginQuestId = CQuestManager.Instance.GetQuestId(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME);
		
		if (CQuestManager.Instance.GetActiveQuest(dailyLoginQuestId) != null)
		{
			CDralaviaDebug.Log("Daily login bonus quest still running.");
			return;
		}
		
		SRDateTime systemTimeLastLoginBonus = new SRDateTime(m_Params.signInData.timeLastDailyLoginBonusClaimed);
		SRDateTime systemTimeNow = SRDateTime.Now();
		
		if (systemTimeLastLoginBonus == SRDateTime.Invalid)
		{
			m_DailyLoginData.bonusAvailable = true;
		}
		else
		{
			System.DateTime systemDateTime = systemTimeLastLoginBonus.ToSystemDateTime();
			
			int startDayOfMonth = systemDateTime.Day;
			int nowDayOfMonth = systemTimeNow.ToSystemDateTime().Day;
			
			if (startDayOfMonth != nowDayOfMonth)
			{
				m_DailyLoginData.bonusAvailable = true;
				
				int timeDiffInSeconds = systemTimeNow.Seconds - systemTimeLastLoginBonus.Seconds;
				int numDaysOmitted = timeDiffInSeconds / (24 * 60 * 60);

				m_DailyLoginData.numDaysOmitted = CUtils.Clamp(numDaysOmitted - 1, 0, int.MaxValue);
			}
		}
	}
	
	public void TriggerDailyLoginBonus()
	{
		if (m_DailyLoginData.bonusAvailable)
		{
			CDralaviaDebug.Log("New daily login bonus available. Level: " + m_DailyLoginData.currentBonusLevel + " Days omitted: " + m_DailyLoginData.numDaysOmitted);

			CQuestManager.Instance.CreateAndAddQuest(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME, true);

			if (m_DailyLoginData.currentBonusLevel == -1)
			{
				CDailyLoginBonusDialogParams dlgParams = new CDailyLoginBonusDialogParams();

				dlgParams.DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(500103);

                CLogicQueueManager.Instance.QueueLogic<CDailyLoginBonusDialog>(dlgParams);
			}
			else if (m_DailyLoginData.numDaysOmitted > 0)
			{
				CDailyLoginBonusDialogParams dlgParams = new CDailyLoginBonusDialogParams();

				dlgParams.DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(500100);

                CLogicQueueManager.Instance.QueueLogic<CDailyLoginBonusDialog>(dlgParams);
			}

		}
	}

    private void HandleOnQuestEnded(CQuest _quest, bool completed)
    {
        int dailyLoginQuestUID = CQuestManager.Instance.GetQuestId(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME);

		if (_quest.uid == dailyLoginQuestUID)
		{
            if (completed)
            {
                CDralaviaDebug.Log("Daily login bonus quest completed.");

                m_Params.signInData.timeLastDailyLoginBonusClaimed = SRDateTime.Now().Seconds;
                int nextBonusLevel = (m_DailyLoginData.currentBonusLevel + 1) % CRStaticDataManager.Instance.GetNumDailyLoginBonusLevels();

                // If days have been skipped, fallback to lowest bonus level...
                if (m_DailyLoginData.numDaysOmitted > 0)
                {
                    nextBonusLevel = 0;
                }

                HarborMaster.CDailyLoginBonusLevelDescription bonusLevelDesc = CRStaticDataManager.Instance.GetDailyLoginBonusLevelDesc(nextBonusLevel);

                CDailyLoginBonusDialogParams dlgParams = new CDailyLoginBonusDialogParams();

                dlgParams.DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(500101);
                dlgParams.resourceTable = bonusLevelDesc.resourceReward;

                CLogicQueueManager.Instance.QueueLogic<CDailyLoginBonusDialog>(dlgParams);
            }
            else
            {
                CDralaviaDebug.Log("Daily login bonus quest aborted.");
            }
		}
        else if (_quest.uid == CQuestManager.Instance.GetQuestId(CRStaticDataManager.Instance.GetString("LastTutorialQuest")))
        {
            HandleEmailVerification();
            CEffectManager.Instance.ShowEffectFireworks();
			HarborMaster.CGarageManager.Instance.CheckForNewEntitiesAndNotify();
			
			#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS || UNITY_WP8
			if (Dralavia.Plugins.CMobileAppTrackingManager.Instance != null)
			{
				Dralavia.Plugins.CMobileAppTrackingManager.Instance.TrackEvent(Dralavia.Plugins.EMobileAppTrackingEvent.TutorialDone);
			}
			#endif
        }
    }
	
	private void HandleEmailVerification()
	{
        if (CUserInfoManager.Instance.IsAnonymous)
        {
            return;
        }

        if (m_Params.signInData.emailVerificationUrl != null)
        {
 			CResourcesYesNoDialogParams emailDialogParams = new CResourcesYesNoDialogParams();

            emailDialogParams.titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21300);
            emailDialogParams.descText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21301);
            emailDialogParams.resources = CRStaticDataManager.Instance.GetResources("EmailVerificationReward");

            emailDialogParams.delegateDialogResult += OnEmailDialogResult;

            CLogicQueueManager.Instance.QueueLogic<CResourcesYesNoDialog>(emailDialogParams);
        }
        else if(m_Params.signInData.emailVerificationBonusAvailable)
        {
            // Give bonus to user...
            HarborMaster.CResourceTable resources = CRStaticDataManager.Instance.GetResources("EmailVerificationReward");

            CPlayerManager.Instance.AdjustResourceAmount(resources, false, new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_EVB_CLAIMED));
            CKPIManager.Instance.AddKPI(new HarborMaster.KPI.CSimpleKPI(HarborMaster.KPI.EKPIType.EVB_CLAIMED));
            
            // Annouce success...
            CResourcesInfoDialogParams emailDialogParams = new CResourcesInfoDialogParams();

            emailDialogParams.titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21300);
            emailDialogParams.descText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21302);
            emailDialogParams.resourceItems = resources.GenerateResourceItems();
            emailDialogParams.bAnimateClaimIcons = true;

            emailDialogParams.delegateDialogResult += OnEmailBonusResult;

            CLogicQueueManager.Instance.QueueLogic<CResourcesInfoDialog>(emailDialogParams);
        }
	}
	
	private void OnEmailDialogResult(CResourcesYesNoDialogResult _res)
	{
		if (_res.yesPressed)
		{
			HarborMaster.CExternalInterfaceManager.Instance.OpenUrl(m_Params.signInData.emailVerificationUrl);
		}
	}
	
	private void OnEmailBonusResult(CResourcesInfoDialogResult _res)
	{
		//Nothing to do here...
	}

    private void HandleSignInVisitsSummary()
    {
        HarborMaster.CSerializedVisitsSummaryData visitsSummaryData = m_Params.signInData.visitsData;
        if (visitsSummaryData.visitorPlayerIds.Count > 0)
        {
            for (int i = 0; i < visitsSummaryData.gainedResources.Count; i++)
            {
                HarborMaster.CResourceItemData gainedResource = visitsSummaryData.gainedResources[i];

                int cap = 0;
                bool success = CRStaticDataManager.Instance.GetDailyVisitsResourceBonusCap(gainedResource.type, out cap);

                if (success)
                {
                    if (gainedResource.amount > cap)
                    {
                        gainedResource.amount = cap;
                    }
                }
            }
			
            CVisitInfoDialogParams visitInfoDialogParams = new CVisitInfoDialogParams();

            visitInfoDialogParams.visitsData = visitsSummaryData;
            CLogicQueueManager.Instance.QueueLogic<CVisitInfoDialog>(visitInfoDialogParams);
        }
    }
    
    private void SetUpdatingCoreManagersEnabled(bool _enabled)
    {
        CDralaviaDebug.Log("Set updating core managers enabled: " + _enabled);

        // Disallow all updates during deserialization!
        if (CEntityManager.Instance != null)
        {
            CEntityManager.Instance.updatingEnabled = _enabled;
        }
        
        if (CPlayerManager.Instance != null)
        {
            CPlayerManager.Instance.updatingEnabled = _enabled;
        }
        
        if (CHarborManager.Instance != null)
        {
            CHarborManager.Instance.updatingEnabled = _enabled;
        }
        
        if (CQuestManager.Instance != null)
        {
            CQuestManager.Instance.updatingEnabled = _enabled;
        }
        
        if (CProductionManager.Instance != null)
        {
            CProductionManager.Instance.updatingEnabled = _enabled;
        }
        
        if (HarborMaster.CGarageManager.Instance != null)
        {
            HarborMaster.CGarageManager.Instance.updatingEnabled = _enabled;
        }
    }

    private CSerializedGame SerializeGameData()
    {
        CSerializedGame gameData = new CSerializedGame();

        gameData.player = CPlayerManager.Instance.Serialize();
        gameData.harbor = CHarborManager.Instance.Serialize();
        gameData.preferences = CPreferencesManager.Instance.Serialize();
        gameData.statistics = CStatisticsManager.Instance.Serialize();
        HarborMaster.CEntityManagerSerialData entityManagerData = CEntityManager.Instance.Serialize();
        gameData.stationaries = entityManagerData.stationaries;
        gameData.ships = entityManagerData.ships;
        CProductionManagerSerialData producerManagerData = CProductionManager.Instance.Serialize();
        gameData.producers = producerManagerData.producers;
        HarborMaster.CQuestManagerSerialData questManagerData = CQuestManager.Instance.Serialize();
        gameData.quests = questManagerData.quests;
        HarborMaster.CInventoryManagerSerialData inventoryManagerData = CInventoryManager.Instance.Serialize();
        gameData.inventory = inventoryManagerData.inventory;
        HarborMaster.CWorldManagerSerialData worldManagerData = CWorldManager.Instance.Serialize();
        gameData.worldLocationProgress = worldManagerData.worldLocationProgress;
        HarborMaster.CGarageManagerSerialData garageManagerData = HarborMaster.CGarageManager.Instance.Serialize();
        gameData.garage = garageManagerData.entities;
        HarborMaster.CAchievementManagerSerialData achievementManagerData = HarborMaster.CAchievementManager.Instance.Serialize();
        gameData.achievements = achievementManagerData.achievements;

        return gameData;
    }

    private void LoadOwnHarbor(CSerializedGame _data)
    {
        // Load managers that are tightly coupled (also marked serialization order dependent!)
        HarborMaster.CEntityManagerSerialData entityManagerData = new HarborMaster.CEntityManagerSerialData();
        entityManagerData.stationaries = _data.stationaries;
        entityManagerData.ships = _data.ships;
        CEntityManager.Instance.OnDeSerialize(entityManagerData);
        CProductionManagerSerialData producerManagerData = new CProductionManagerSerialData();
        producerManagerData.producers = _data.producers;
        CProductionManager.Instance.OnDeSerialize(producerManagerData);
        HarborMaster.CQuestManagerSerialData questManagerData = new HarborMaster.CQuestManagerSerialData();
        questManagerData.quests = _data.quests;
        CQuestManager.Instance.OnDeSerialize(questManagerData);
        HarborMaster.CInventoryManagerSerialData inventoryManagerData = new HarborMaster.CInventoryManagerSerialData();
        inventoryManagerData.inventory = _data.inventory;
        CInventoryManager.Instance.OnDeSerialize(inventoryManagerData);
        HarborMaster.CWorldManagerSerialData worldManagerData = new HarborMaster.CWorldManagerSerialData();
        worldManagerData.worldLocationProgress = _data.worldLocationProgress;
        CWorldManager.Instance.OnDeSerialize(worldManagerData);

        // Load remainig, loosly coupled managers
        CPlayerManager.Instance.OnDeSerialize(_data.player);
        CHarborManager.Instance.OnDeSerialize(_data.harbor);
        CPreferencesManager.Instance.OnDeSerialize(_data.preferences);
        CStatisticsManager.Instance.OnDeSerialize(_data.statistics);
        HarborMaster.CGarageManagerSerialData garageData = new HarborMaster.CGarageManagerSerialData();
		garageData.entities = _data.garage;
        HarborMaster.CGarageManager.Instance.OnDeSerialize(garageData);
        HarborMaster.CAchievementManagerSerialData achievementData = new HarborMaster.CAchievementManagerSerialData();
		achievementData.achievements = _data.achievements;
        HarborMaster.CAchievementManager.Instance.OnDeSerialize(achievementData);

        m_ReloadGameDataDelay = 4;
    }

    private void LoadForeignHarbor(CSerializedGame _data)
    {
        // Load managers that are tightly coupled (also marked serialization order dependent!)
        HarborMaster.CEntityManagerSerialData entityManagerData = new HarborMaster.CEntityManagerSerialData();
        entityManagerData.ships = _data.ships;
        entityManagerData.stationaries = _data.stationaries;
        CEntityManager.Instance.OnDeSerialize(entityManagerData);        

        // Load loosly coupled managers
        CHarborManager.Instance.OnDeSerialize(_data.harbor);
    }

    private void RestoreBufferedOwnHarbor(CSerializedGame _data)
    {
        // Restore only the data replaced by the foreign harbor
        HarborMaster.CEntityManagerSerialData entityManagerData = new HarborMaster.CEntityManagerSerialData();
        entityManagerData.stationaries = _data.stationaries;
        entityManagerData.ships = _data.ships;
        CEntityManager.Instance.OnDeSerialize(entityManagerData);
        CProductionManagerSerialData producerManagerData = new CProductionManagerSerialData();
        producerManagerData.producers = _data.producers;
        CProductionManager.Instance.OnDeSerialize(producerManagerData);

        CHarborManager.Instance.OnDeSerialize(_data.harbor);
    }

    private void OnHarborGridLevelChanged(int oldGridLevel, int newGridLevel)
    {
        CDralaviaDebug.Log("Grid level changed: From " + oldGridLevel +" to "+ newGridLevel);
        OnActivatedGridLevel(oldGridLevel, newGridLevel);
    }

    private void OnActivatedGridLevel(int oldGridLevel, int newGridLevel)
    {
        SetupCameraConstraints(newGridLevel);
        SetDecorationActive(newGridLevel);
    }
    
    private void SetupCameraConstraints(int gridLevel)
    {
        CalculateCameraBorders(gridLevel);

        CCamera2DSmooth.Instance.SetCameraBounds(m_minCamBorder, m_maxCamBorder);
    }

    private void CalculateCameraBorders(int gridLevel)
    {
        string minBorderName = string.Format("BorderBottom_{0:00}", gridLevel);
        GameObject minBorderObj = GameObject.Find(minBorderName);
        GameObject maxBorderObj = GameObject.Find("BorderTop");
        GameObject camRoot = GameObject.Find("CamRoot");

        if(minBorderObj != null && maxBorderObj != null && camRoot != null)
        {
            m_minCamBorder = new Vector2(minBorderObj.transform.localPosition.x, minBorderObj.transform.localPosition.z);
            m_maxCamBorder = new Vector2(maxBorderObj.transform.localPosition.x, maxBorderObj.transform.localPosition.z);

            m_minCamBorder -= new Vector2(camRoot.transform.localPosition.x, camRoot.transform.localPosition.z);
            m_maxCamBorder -= new Vector2(camRoot.transform.localPosition.x, camRoot.transform.localPosition.z);
        }
        else
        {
            CDralaviaDebug.LogError("Camera bounds positioning objects not found in scene! Using default values.");

            m_minCamBorder = new Vector2(-4000f, -4000f);
            m_maxCamBorder = new Vector2(4000f, 4000f);
        }
    }

    private void SetupWater()
    {
        GameObject waterRootObj = GameObject.Find("WaterRoot");
        CDralaviaDebug.Assert(waterRootObj != null, "WaterRoot is missing!");

		string waterPrefabName = "Mobile Daylight Simple Water";

        GameObject waterPrefab = (GameObject)Resources.Load(waterPrefabName);
        CDralaviaDebug.Assert(waterPrefab != null, "Water Prefab could not be loaded: " + waterPrefabName);

        GameObject waterObj = (GameObject)GameObject.Instantiate(waterPrefab);
        CDralaviaDebug.Assert(waterObj != null, "Water Prefab could not be instantiated.");

        Vector3 localPos = waterObj.transform.position;
        waterObj.transform.parent = waterRootObj.transform;
        waterObj.transform.localPosition = localPos;
    }

    private void SetupDecoration()
    {
        m_decorationObjects = new GameObject[12];
        
        for (int i = 1; i < 12; i++)
        {
            string decorationName = string.Format("DecorationBeforeLvl{0:0}", i);
            GameObject decorationObj = GameObject.Find(decorationName);
            
            if (decorationObj != null)
            {
                m_decorationObjects[i] = decorationObj;
            }
            else
            {
                throw new HarborMaster.GameConfigException("Cannot find decoration for grid level " + i + ": GameObject " + decorationName + " is missing!");
            }
        }
    }

    private void SetDecorationActive(int gridLevel)
    {
        for (int i = 1; i < 12; i++)
        {
            bool decorationActiveState = gridLevel < i;
            
            GameObject decorationObj = m_decorationObjects[i];
            if (decorationObj != null)
            {
                decorationObj.SetActive(decorationActiveState);
            }
        }
    }
}
