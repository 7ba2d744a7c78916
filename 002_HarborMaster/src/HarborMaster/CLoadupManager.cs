namespace HarborMaster
{
	using UnityEngine;
	using System;
	using Dralavia.Logging;
	using Dralavia.Plugins;
	using Dralavia.Plugins.Alvario;
	using SimpleJSON;

	/// <summary>
	/// Drives the startup chain as callbacks: params, then login choice, service location, user
	/// info, friends, news, game sign-in, game logic. Each handler unregisters itself before acting
	/// so a repeated run does not fire it twice.
	/// </summary>
	public class CLoadupManager : CDralaviaManagerBase
	{
		private static CLoadupManager s_instance;
		private CRLoadingScreen m_loadingScreen;
		private CLogic m_pachInLogic;
		private Action m_pachInCallback;

		public static CLoadupManager Instance
		{
			get { return s_instance; }
		}

		public CRLoadingScreen loadingScreen
		{
			get
			{
				// Resolved lazily on first use and cached; the loading screen logic has to exist
				// and be started by then.
				if (m_loadingScreen == null)
				{
					m_loadingScreen = CLogicManager.Instance.GetLogic<CRLoadingScreen>();
					CDralaviaDebug.Assert
						(m_loadingScreen != null, "CLoadupManager: CRLoadingScreen required.");
					CDralaviaDebug.Assert
						(m_loadingScreen.m_bStarted, "CLoadupManager: CRLoadingScreen must have been started.");
				}
				return m_loadingScreen;
			}
		}

		//#################################################################################################################
		//CDralaviaManagerBase
		//#################################################################################################################
		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_instance = this;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_instance = null;
		}

		//+++++++++++++++++++++++++++++++++++++++++
		// INITIAL STARTUP
		//-----------------------------------------
		public void BeginLoadup()
		{
			//1. Init Loadingbar
			loadingScreen.progress = 0.0f;
			loadingScreen.targetProgress = 0.0f;
			loadingScreen.Show();

			//2. Load XML StaticData
			CEntityFactory.Instance.LoadXMLData();
			loadingScreen.targetProgress = 0.33f;

			//3. Request Game Parameters
			CExternalInterfaceManager.Instance.delegateOnReceivedParams += OnReceivedParams;
			// Subscribe before requesting so a response delivered immediately is not missed.
			CExternalInterfaceManager.Instance.RequestParamsAsync();
		}

		/// <summary>
		/// Called during regular gameplay when a server restart is detected
		/// </summary>
		public void PerformRequestServiceLocation()
		{
			//1. Init Loadingbar
			loadingScreen.progress = 0.0f;
			loadingScreen.targetProgress = 0.0f;
			loadingScreen.Show();

			//2. Clear
			Clear();

			//3. Start Pach In
			PachIn(PerformRequestServiceLocation_Internal);
		}

		private void PerformRequestServiceLocation_Internal()
		{
			RequestServiceLocation();
		}

		/// <summary>
		/// Called during regular gameplay when the user logs out
		/// </summary>
		public void PerformRequestUserInfo()
		{
			//1. Init Loadingbar
			loadingScreen.progress = 0.0f;
			loadingScreen.targetProgress = 0.0f;
			loadingScreen.Show();

			//2. Clear
			Clear();

			//3. Start Pach In
			PachIn(PerformRequestUserInfo_Internal);
		}

		private void PerformRequestUserInfo_Internal()
		{
			RequestUserInfo();
		}

		/// <summary>
		/// Called during regular gameplay when the user switches back to password login from guest login. 
		/// </summary>
		public void PerformPortalLogin()
		{
			//1. Init Loadingbar
			loadingScreen.progress = 0.0f;
			loadingScreen.targetProgress = 0.0f;
			loadingScreen.Show();

			//2. Clear
			Clear();

			//3. Start Pach In
			PachIn(PerformPortalLogin_Internal);
		}

		private void PerformPortalLogin_Internal()
		{
			// The title screen's login has set lastLogin NONE; a reload (ReloadGame) chooses as the start does:
			// the title screen after a failed login, the device id's login for an anonymous player.
			if (CLoginDataManager.Instance.lastLogin == CLoginDataManager.ELastLogin.NONE) PortalLogin(); else OnReceivedParams_LogIn();
		}

		/// <summary>
		/// Called during regular gameplay when the user switches back to password login from guest login
		/// </summary>
		public void PerformSwitchToTitleScreen()
		{
			//1. Init Loadingbar
			loadingScreen.progress = 0.0f;
			loadingScreen.targetProgress = 0.0f;
			loadingScreen.Show();

			//2. Clear
			Clear();

			//3. Start Pach In
			PachIn(PerformSwitchToTitleScreen_Internal);
		}

		private void PerformSwitchToTitleScreen_Internal()
		{
			SwitchToTitleScreen();
		}

		/// <summary>
		/// This function is called after the ExternalInterface manager has been asked to send the params from the server
		/// </summary>
		/// <param name="_response"></param>
		private void OnReceivedParams(CAsyncResponse _response)
		{
			// Unsubscribed first so a later parameter request does not re-enter the startup chain.
			CExternalInterfaceManager.Instance.delegateOnReceivedParams -= OnReceivedParams;

			loadingScreen.targetProgress = 0.5f;

			if (_response is CRequestParamsResponse)
			{
				CDralaviaDebug.Log("CLoadupManager: Game parameters received: " + _response);

				//set session id from external interface
				JSONNode session = (CExternalInterfaceManager.Instance).GetParameter("session_id");

				if (session != null)
				{
					(CAlvarioInteractionManager.Instance).ChangeSessionId((string) session);
				}

				//set language from external interface
				JSONNode lang = (CExternalInterfaceManager.Instance).GetParameter("language");
				
				if (lang != null)
				{
					(CLanguageManager.Instance).SetGameLanguageByTwoLetterCode((string) lang);
				}

				//set server id from external interface
				JSONNode server = (CExternalInterfaceManager.Instance).GetParameter("server");

				if (server != null)
				{
					CRGlobals.SERVER_ID = (string) server;
				}

				//set services baseurl from external interface
				JSONNode serviceUrl = (CExternalInterfaceManager.Instance).GetParameter("services_baseurl");

				if (serviceUrl != null)
				{
					(CAlvarioInteractionManager.Instance).ChangeServicesBaseUrl((string) serviceUrl);
				}
				(CAlvarioInteractionManager.Instance).ReInit();
				OnReceivedParams_LogIn();
			}
			else
			{
				// Missing parameters abort loading; there is no retry path here.
				throw new GameConfigException("CLoadupManager: Error receiving params: " + _response);
			}
		}

		/// <summary>
		/// Starts requests to Alvario webservice
		/// </summary>
		private void RequestServiceLocation()
		{
			//4. Request Service Location
			(CAlvarioInteractionManager.Instance).delegateServiceLocationResponse += OnReceivedServiceLocation;
			(CAlvarioInteractionManager.Instance).RequestServiceLocation();
		}

		/// <summary>
		/// This function is called after the trading service locaiton has been received from the backend
		/// </summary>
		/// <param name="_response"></param>
		private void OnReceivedServiceLocation(CAsyncResponse _response)
		{
			//unregister
			(CAlvarioInteractionManager.Instance).delegateServiceLocationResponse -= OnReceivedServiceLocation;

			if (_response is CRequestServiceLocationResponse)
			{
				string url = ((CRequestServiceLocationResponse) _response).url;
				bool isOverridden = ((CRequestServiceLocationResponse) _response).bIsOverridden;
				CDralaviaDebug.Log("Service location received: " + url + " isOverridden: " + isOverridden);
			

				//if the locaiton is overridden by the client, we will by-pass the lock that assures only one PaymentCommunication
				//is registered at any one time.
				PaymentCommunication.Instance.useLocalDummyBackend = (isOverridden);

				//Ok, we have the service location. Now set it into the AlvarioManager...
				(CAlvarioInteractionManager.Instance).ChangeServicesBaseUrl(url);

				//... and login
				RequestUserInfo();
			}
			else
			{
				CDralaviaDebug.LogError("RequestServiceLocationResponse error: " + _response);
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, _response);
			}
		}

		/// <summary>
		/// Checks last login and starts portal login, service login or switch to title
		/// </summary>
		private void OnReceivedParams_LogIn()
		{
			// Only a successful password login or an anonymous login with a stored device id skips
			// the title screen; every other state, including FAILED, goes to the title screen.
			if (CLoginDataManager.Instance.lastLogin == CLoginDataManager.ELastLogin.SUCCESS)
			{
				if (CLoginDataManager.Instance.HasUsernameAndPassword())
				{
					PortalLogin();
				}
				else
				{
					SwitchToTitleScreen();
				}
			}
			else if (CLoginDataManager.Instance.lastLogin == CLoginDataManager.ELastLogin.ANON)
			{
				if (CLoginDataManager.Instance.HasDeviceId())
				{
					RequestServiceLocation();
				}
				else
				{
					SwitchToTitleScreen();
				}
			}
			else
			{
				SwitchToTitleScreen();
			}
		}

		/// <summary>
		/// Tries to login to portal with given username and password
		/// </summary>
		private void PortalLogin()
		{
			CDralaviaDebug.Assert
				(CLoginDataManager.Instance.HasUsernameAndPassword(),
				"Portal login data must have been provided before.");

			string username = CLoginDataManager.Instance.portalUsername;
			string password = CLoginDataManager.Instance.portalPassword;
			
			//after a successfull PortalLogin the regular login proceeds in OnReceivedPortalResponse()
			//after a failed login, the user is presented the LoginScreen, because loginData is cleared in OnReceive..
			CSollafenManager.Instance.delegateLoginResponse += OnReceivedPortalResponse;
			CSollafenManager.Instance.Login(username, password);
		}
		
		/// <summary>
		/// This function is called after the direct alvario login has finished successfully
		/// </summary>
		/// <param name="_response"></param>
		private void OnReceivedPortalResponse(CAsyncResponse _response)
		{
			//unregister
			CSollafenManager.Instance.delegateLoginResponse -= OnReceivedPortalResponse;

			if (_response is COkResponse)
			{
				CDralaviaDebug.Log("Portal OAuth Response: success");
				CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.SUCCESS;
				RequestServiceLocation();
			}
			else
			{
				CDralaviaDebug.LogWarning("Portal OAuth login error: " + _response);
				CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.FAILED;
				// The stored password is cleared so the next start does not retry the same failing
				// credentials.
				CLoginDataManager.Instance.ClearAndStorePassword();
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, _response);
			}
		}
		
		private void RequestUserInfo()
		{
			CRequestUserInfoParams fields = new CRequestUserInfoParams();
			fields.deviceId = CLoginDataManager.Instance.deviceId;
			// The OAuth token and secret are sent only after a portal login; anonymous sessions
			// send just the device id.
			if (CSollafenManager.Instance.IsLoggedIn)
			{
				fields.oauthToken = CSollafenManager.Instance.GetAccessToken();
				fields.oauthSecret = CSollafenManager.Instance.GetAccessTokenSecret();
			}
			CAlvarioInteractionManager.Instance.delegateUserInfoResponse += OnReceivedUserInfoResponse;
			CAlvarioInteractionManager.Instance.RequestUserInfo(fields);
		}

		/// <summary>
		/// This function is called after the trading backend login has been completed
		/// </summary>
		/// <param name="_response"></param>
		private void OnReceivedUserInfoResponse(CAsyncResponse _response)
		{
            CDralaviaDebug.Log("CLoadupManager: Received user info");
            //Unregister
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse -= OnReceivedUserInfoResponse;

			if (_response is CRequestUserInfoResponse)
			{
				loadingScreen.targetProgress = 0.66f;
				var response = (CRequestUserInfoResponse) _response;

				//Initialize CUserInfoManager with user info from response
				CUserInfoManager.Instance.DeSerialize(response.data);
				(CUserInfoManager.Instance).GetAvatarImageAsync(null);
				// The session id from the user info replaces the one taken from the parameters.
				CAlvarioInteractionManager.Instance.ChangeSessionId(response.data.sessionId);

                //User info query is also a good point to enable HTTP logging 

                 if(CHTTPLogManager.Instance != null)
                     (CHTTPLogManager.Instance).Started = true;

                // Friend requests are fired without waiting; only the friend list response
                // advances the chain.
                CFriendsManager.GetInstance().DelayedInit();
                CFriendsManager.GetInstance().AllFriendsObtainedDelegate += OnReceivedFriendList;
                CFriendsManager.GetInstance().RequestFriends();
            }
			else
			{
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, _response, 11400);
			}
		}

		private void OnReceivedFriendList(CAsyncResponse _response)
		{

			CDralaviaDebug.Log("CLoadupManager: Retrieved friend list");

			//unregister
			CFriendsManager.GetInstance().AllFriendsObtainedDelegate -= OnReceivedFriendList;

			if (_response is COkResponse)
			{
				//Request/transmit news data
				loadingScreen.targetProgress = 0.8f;
				CNewsManager.GetInstance().GetPlayerNews(OnReceivedNews);
			}
			else
			{
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, _response);
			}
		}

		private void OnReceivedNews(CAsyncResponse _response)
		{
			CDralaviaDebug.Log("CLoadupManager: Retrieved news list");

			//proceed login process
			loadingScreen.targetProgress = 0.9f;
			RequestGameServiceSignIn();
		}
		
		private void RequestGameServiceSignIn()
		{
			CGameServiceManager.Instance.ReInit();
			CGameServiceManager.Instance.delegateSignInResponse += OnReceivedSignIn;
			CGameServiceManager.Instance.SignIn();
		}

		/// <summary>
		/// This function is called after the game service login is finished
		/// </summary>
		/// <param name="_response"></param>
		private void OnReceivedSignIn(CAsyncResponse _response)
		{
			CGameServiceManager.Instance.delegateSignInResponse -= OnReceivedSignIn;

			CDralaviaDebug.Log("CLoadupManager: GameService signIn response: " + _response);

			if (_response is CSignInResponse)
			{
				CSignInResponse response = (CSignInResponse) _response;
				// The sign-in data uses -1 as the value for never logged in.
				bool loggedInBefore = response.data.timeLastLogin > -1;
				(CMobileAppTrackingManager.Instance).Track(CUserInfoManager.Instance.userId, loggedInBefore);
				OnReceivedSignInData(response.data);
				// Uses the cached field directly, which the loadingScreen getter has filled
				// earlier in the chain.
				m_loadingScreen.targetProgress = 1.0f;
			}
			else
			{
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, _response);
			}
		}

		/// <summary>
		/// Starts trading logic seen by the player
		/// </summary>
		/// <param name="_signInData"></param>
		private void OnReceivedSignInData(CSignInData _signInData)
		{
			string paymentGameId = CSollafenManager.Instance.GetSollafenConfig().paymentGameId;
			string userId = CUserInfoManager.Instance.userId;
			string languageCode = CLanguageManager.Instance.twoLetterCode;
			string serverId = CRGlobals.SERVER_ID;

            // Payment user data is set before the game logic is added.
            PaymentCommunication.Instance.SetUserData(paymentGameId, languageCode, serverId, userId);

			CGameLogicParams gameLogicParams = new CGameLogicParams(_signInData);
			CLogicManager.Instance.AddLogic<CGameLogic>(gameLogicParams);
		}

		/// <summary>
		/// Show the login screen, e.g. if the login was not successful
		/// </summary>
		private void SwitchToTitleScreen()
		{
			CLogicManager.Instance.AddLogic<CTitleScreen>();
		}

		/// <summary>
		/// Wait until the loading screen has completely pached out and call _action afterwards.
		/// </summary>
		/// <param name="_action"></param>
		private void PachIn(Action _action)
		{
			m_pachInCallback = _action;
			m_pachInLogic = CMiscUtils.FindChildLogic(loadingScreen);

			if (m_pachInLogic != null)
			{
				(CLogicManager.Instance).AddListener(OnLogicStateChange);
				(CLogicManager.Instance).RemoveLogic(m_pachInLogic);
			}
			else
			{
				CallPachInCallback();
			}
		}

		private void OnLogicStateChange(CLogic _logic, CLogicManager.EAction _action)
		{
			// Ignores notifications for any other logic; the listener stays registered until the
			// matching one arrives.
			if (_logic == m_pachInLogic && _action == CLogicManager.EAction.END)
			{
				m_pachInLogic = null;
				CLogicManager.Instance.RemoveListener(OnLogicStateChange);
				CallPachInCallback();
			}
		}

		private void CallPachInCallback()
		{
			m_pachInCallback.Invoke();
			// Cleared after invoking, so a callback that starts another PachIn has its new
			// callback overwritten with null.
			m_pachInCallback = null;
		}

		private void Clear()
		{
			CQuestManager.Instance.Clear();
			CEntityManager.Instance.Clear();
			CProductionManager.Instance.Clear();
			CInventoryManager.Instance.Clear();
			CWorldManager.Instance.Clear();
			CVisitManager.Instance.Clear();
			CFriendsManager.GetInstance().ResetFriendList();
			CLogicQueueManager.Instance.ClearQueue();
			CGameServiceManager.Instance.ClearAndReset();
			CGarageManager.Instance.Clear();
			CAchievementManager.Instance.Clear();
			CHarborManager.Instance.Clear();
			CPlayerManager.Instance.Clear();
			CInputManager.Instance.EnableScrolling = (false);
			CInputManager.Instance.EnableZoom = (false);
		}
	}
}
