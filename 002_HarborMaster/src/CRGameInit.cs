/*
 * Boots the game when its component awakes. It sets the frame rate, background running and a fixed
 * landscape orientation, hooks Unity's log, then adds the manager singletons to the master manager
 * in a fixed order and starts the loading-screen logic. Once the logic manager reports that the
 * loading screen has started, the listener removes itself and asks the loadup manager to begin
 * loading, so loading begins only after the screen exists. Exceptions from Unity's log and errors
 * from the logic manager both go to one handler, which disables the game service state and opens
 * the error screen unless one is already showing.
 */
using System;

using UnityEngine;

using Dralavia.Http;
using HarborMaster;

public class CRGameInit : MonoBehaviour
{
    public static int PlayerID;
    private bool m_bAndroidObbDownloadStarted = false;
    private float m_fAndroidObbLastTry = float.MinValue;
    private static float ANDROID_OBB_TRY_INTERVAL = 0.5f;

    protected void Awake()
    {
        CGuiButton.SfxPressDefault = "sfx_gui_button_back";

        Application.runInBackground = true;

        // Every Unity log message goes to OnUnityLog, but only exceptions are acted on there.
        Application.RegisterLogCallback( OnUnityLog );

        Application.targetFrameRate = 60;

        // Turning off all four autorotate flags keeps the screen fixed in landscape left.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;

        StartApplication();
    }

    //-----------------------------------------
    private void StartOBBDownload()
    {
    }

    //-----------------------------------------
    protected virtual void Update()
    {
    }

    //-----------------------------------------
    private void StartApplication()
    {
        // The language manager is added and initialized before any other manager is registered.
        InitLocalization();
        StartManager();

        // The listener is added before the loading screen logic, so a START action raised during
        // AddLogic still reaches it.
        CLogicManager.Instance.AddListener(OnStartAppLogicEvent);
        CLogicManager.Instance.AddLogic<CRLoadingScreen>();
    }

    private void OnStartAppLogicEvent(CLogic _Logic, CLogicManager.EAction _Action)
    {
        // Other logics and actions are ignored, and removing the listener means BeginLoadup is
        // called only once.
        if (_Logic is CRLoadingScreen && _Action == CLogicManager.EAction.START)
        {
            CLogicManager.Instance.RemoveListener(OnStartAppLogicEvent);
            HarborMaster.CLoadupManager.Instance.BeginLoadup();
        }
    }

    //-----------------------------------------
    protected void StartManager()
    {
        CDralaviaMasterManager masterManager = CDralaviaMasterManager.Instance;

        masterManager.AddManager<CInputManager>("InputManager");

        CAudioManager audioManager = masterManager.AddManager<CAudioManager>("AudioManager");
        // Audio starts muted in every category right after the audio manager is created.
        audioManager.SetMuteAllCategories( true );

        // The flag is set before the GUI manager is added, so it is already in place when that
        // manager is created.
        CGuiManager.PreventGuiScalingOnResolutionChange = true;
        masterManager.AddManager<CGuiManager>("GuiManager");

        masterManager.AddManager<CLogicManager>("LogicManager");
        // Logic manager errors take the same path to the error screen as Unity exceptions.
        CLogicManager.Instance.DelegateErrorOccured += OnLogicManagerErrorOccured;

        masterManager.AddManager<CLogicQueueManager>("LogicQueueManager");

        if( CRGlobals.ALVARIO_INTERACTION_ENABLED )
        {
            // The HTTP log manager exists only under this flag, and OnUnityLog checks its Instance
            // for null before sending anything.
            masterManager.AddManager<Dralavia.Logging.CHTTPLogManager>( "HTTPLogManager" );
            Dralavia.Logging.CHTTPLogManager.Instance.loggingServiceURL = CRGlobals.GAME_SERVICES_BASEURL;
        }

        masterManager.AddManager<CRStaticDataManager>( "StaticDataManager" );
        masterManager.AddManager<CEntityFactory>("EntityFactory");
        masterManager.AddManager<CEntityManager>("EntityManager");
        masterManager.AddManager<CProductionManager>( "ProductionManager" );
        // The reference is kept so the grid-changed handler can be attached after all the other
        // managers are added.
        CRPathfindingManager pathFindingManager = masterManager.AddManager<CRPathfindingManager>("PathfindingManager");

        masterManager.AddManager<CHttpRequestManager2>("HttpRequestManager2");
        masterManager.AddManager<CPreferencesManager>("PreferencesManager");
        masterManager.AddManager<CHarborManager>("HarborManager");
        masterManager.AddManager<CVisitManager>("VisitManager");
        masterManager.AddManager<CPlayerManager>("PlayerManager");
        masterManager.AddManager<CWorldManager>("WorldManager");
        masterManager.AddManager<CInventoryManager>( "InventoryManager" );
        masterManager.AddManager<HarborMaster.CGarageManager>( "GarageManager" );

        HarborMaster.CExternalInterfaceManager.AddManager();
        HarborMaster.CAlvarioInteractionManager.AddManager();
        masterManager.AddManager<CUserInfoManager>("UserInfoManager");
        masterManager.AddManager<CFriendsManager>("FriendManager");
        masterManager.AddManager<HarborMaster.CGameServiceManager>("GameServiceManager");
        masterManager.AddManager<CKPIManager>("KPIManager");
        masterManager.AddManager<CQuestManager>("QuestManager");
        masterManager.AddManager<HarborMaster.CAchievementManager>("AchievementManager");
        masterManager.AddManager<CStatisticsManager>("StatisticsManager");
        masterManager.AddManager<CLoginDataManager>("LoginDataManager");
        // For Sollafen/linking communication.
        masterManager.AddManager<Dralavia.Plugins.Alvario.CSollafenManager>("SollafenManager");
        masterManager.AddManager<Dralavia.Plugins.Alvario.CSollafenLinkAccountProcedureManager>(
            "SollafenLinkAccountProcedureManager"
        );

        masterManager.AddManager<CNewsManager>("NewsManager");

        masterManager.AddManager<Dralavia.Plugins.CMobileAppTrackingManager>( "MobileAppTrackingManager" );

        // attach callback to the pathfinding manager
        pathFindingManager.AddGridChangedHandler();

        CHMPaymentHandler.Instance.InitPayment();

        Holoville.HOTween.HOTween.Init(true);

        // The loadup manager is added last, and its BeginLoadup is triggered later from
        // OnStartAppLogicEvent.
        masterManager.AddManager<HarborMaster.CLoadupManager>("LoadupManager");
    }

    //-----------------------------------------
    private void InitLocalization()
    {
        CDralaviaMasterManager.Instance.AddManager<HarborMaster.CLanguageManager>("LanguageManager");

        HarborMaster.CLanguageManager.Instance.Init();
    }

    //-----------------------------------------
    private void OnLogicManagerErrorOccured( Exception e )
    {
        // ToString passes the full exception text, including its stack trace, to the error screen.
        HandleUnhandledException( e.ToString() );
    }

    //-----------------------------------------
    public void OnUnityLog( string logString, string stackTrace, LogType type )
    {
        // Exceptions go to the HTTP error log only when the HTTP log manager was created in
        // StartManager.
        if( type == LogType.Exception && Dralavia.Logging.CHTTPLogManager.Instance != null )
        {
            var messageToLog = logString + "\n" + stackTrace;
            HarborMaster.CGameServiceHelper.HTTPLogError( messageToLog, true );
        }

        if( type == LogType.Exception )
        {
            // Unregister the log callback, because we're going to show an
            // exception screen and don't want to mess things up by adding handlers
            // that are called by the exception screen itself, for example OnStart()
            Application.RegisterLogCallback( null );

            // Because the callback is unregistered, later exceptions no longer reach this method.
            HandleUnhandledException( logString + "\n" + stackTrace );
        }
    }

    //-----------------------------------------
    private void HandleUnhandledException( string stackTrace )
    {
        if( HarborMaster.CGameServiceManager.Instance != null )
        {
            // Game services are disabled even when no logic manager exists to show an error
            // screen.
            HarborMaster.CGameServiceManager.Instance.state = HarborMaster.EGameServiceState.DISABLED;
        }

        if( CLogicManager.Instance != null )
        {
            // If an error screen is already present, the new error is dropped, so repeated
            // exceptions never stack screens.
            if( CLogicManager.Instance.GetLogic<CErrorScreenLogic>() != null )
            {
                return;
            }

            CErrorScreenParams errorScreenParams = new CErrorScreenParams(null, stackTrace);
            // The trace is the second constructor argument, and the first is passed as null.
            CLogicManager.Instance.AddLogicExclusive<CErrorScreenLogic>(errorScreenParams);
        }
    }
}
