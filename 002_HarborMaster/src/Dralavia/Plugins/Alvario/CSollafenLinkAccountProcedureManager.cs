/*
 * Links the current device to a Sollafen account in a chain of asynchronous steps.
 * ShowLinkAccountDialog opens a create-account dialog prefilled from CLoginDataManager, and
 * confirming it stores the entered data and starts BeginLinkProcedure. The procedure tries a
 * Sollafen login first and falls back to registering the same credentials. Either success sends a
 * mobile link request carrying the device id and the resulting OAuth token pair. A successful link
 * disables the game service, stores login data and shows a success dialog, after which the game
 * returns to the title screen or re-requests user info.
 */
using UnityEngine;

using HarborMaster;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenLinkAccountProcedureManager : CDralaviaManagerBase
	{
		/// <summary>
		/// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null while the
		/// manager is not added.
		/// </summary>
		private static CSollafenLinkAccountProcedureManager sInstance;

		/// <summary>
		/// Remembered from ShowLinkAccountDialog and read only once the link succeeds, in
		/// OnLinkAccountSuccessfulDialogResult.
		/// </summary>
		private bool bLogoutAfterLinkingSuccessful;

		public static CSollafenLinkAccountProcedureManager Instance
		{
			get { return sInstance; }
		}

		protected override void OnAddManager()
		{
			base.OnAddManager();
			sInstance = this;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			sInstance = null;
		}

		public void ShowLinkAccountDialog(bool _bLogoutAfterLinkingSuccessful)
		{
			this.bLogoutAfterLinkingSuccessful = _bLogoutAfterLinkingSuccessful;

			CPortalCreateAccountDialogParams createDialogParams = new CPortalCreateAccountDialogParams();
			createDialogParams.username = CLoginDataManager.Instance.portalUsername;
			// The password is prefilled only when the user allowed storing login data.
			if (CLoginDataManager.Instance.storingLoginDataAllowed)
			{
				createDialogParams.password = CLoginDataManager.Instance.portalPassword;
			}
			createDialogParams.email = CLoginDataManager.Instance.portalEmail;
			createDialogParams.allowStoreData = CLoginDataManager.Instance.storingLoginDataAllowed;
			createDialogParams.delegateDialogResult += OnLinkAccountDialogResult;

			CLogicManager.Instance.AddLogicExclusive<CPortalCreateAccountDialog>(createDialogParams);
		}

		public void BeginLinkProcedure()
		{
			// This waiting popup stays up until OnUppRegisterResult fails or OnLinkAccountResult
			// arrives.
			CWaitingInfoPopupParams waitingInfoParams = new CWaitingInfoPopupParams("LinkAccountInProgressInfo", CSingleton<CDralaviaLocaManager>.GetInstance().Get(11422));
			CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(waitingInfoParams);

			string username = CLoginDataManager.Instance.portalUsername;
			string password = CLoginDataManager.Instance.portalPassword;
			string email = CLoginDataManager.Instance.portalEmail;

			// Subscribed before Login so the handler is in place when the response comes back.
			CSollafenManager.Instance.delegateLoginResponse += OnUppLoginResult;
			CSollafenManager.Instance.Login(username, password);
		}

		private void OnUppLoginResult(CAsyncResponse _response)
		{
			// Each handler removes itself first, which keeps the subscription one-shot. Every new
			// attempt adds it again.
			CSollafenManager.Instance.delegateLoginResponse -= OnUppLoginResult;

			if (_response is COkResponse) // login was successful
			{
				DoMobileLinkAccount();
			}
			else // login failed, so try registration
			{
				// If login fails for any reason, the same stored credentials are tried as a new
				// registration.
				string username = CLoginDataManager.Instance.portalUsername;
				string password = CLoginDataManager.Instance.portalPassword;
				string email = CLoginDataManager.Instance.portalEmail;

				CSollafenManager.Instance.delegateRegisterResponse += OnUppRegisterResult;
				CSollafenManager.Instance.Register(username, password, email);
			}
		}

		private void OnUppRegisterResult(CAsyncResponse _response)
		{
			CSollafenManager.Instance.delegateRegisterResponse -= OnUppRegisterResult;

			if (_response is COkResponse)
			{
				DoMobileLinkAccount();
			}
			else // registration failed
			{
				CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));

				CSollafenRegisterErrorResponse errResponse = _response as CSollafenRegisterErrorResponse;

				// Per-field errors are written into the create-account dialog, if one is current,
				// so the user can correct the input. Any other failure goes down the generic error
				// path.
				if (errResponse != null && errResponse.HasAnyInputParameterErrors)
				{
					if (CPortalCreateAccountDialog.currentInstance != null)
					{
						CPortalCreateAccountDialog.currentInstance.ClearErrorTexts();
						CPortalCreateAccountDialog.currentInstance.UsernameError = errResponse.usernameError;
						CPortalCreateAccountDialog.currentInstance.PasswordError = errResponse.passwordError;
						CPortalCreateAccountDialog.currentInstance.MailError = errResponse.mailError;
					}
				}
				else
				{
					// The stored password is cleared so the failed one is not reused.
					CLoginDataManager.Instance.portalPassword = string.Empty;
					CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.NOTIFY_USER, _response);
				}
			}
		}

		private void DoMobileLinkAccount()
		{
			CRequestUserInfoParams reqUserInfoParams = new CRequestUserInfoParams();
			// The token and secret are those of the Sollafen login or registration that just
			// succeeded.
			reqUserInfoParams.deviceId = CLoginDataManager.Instance.GetOrCreateDeviceId();
			reqUserInfoParams.oauthToken = CSollafenManager.Instance.GetAccessToken();
			reqUserInfoParams.oauthSecret = CSollafenManager.Instance.GetAccessTokenSecret();

			CAlvarioInteractionManager.Instance.delegateMobileLinkAccountResponse += OnLinkAccountResult;
			CAlvarioInteractionManager.Instance.RequestMobileLinkAccount(reqUserInfoParams);
		}

		private void OnLinkAccountResult(CAsyncResponse _response)
		{
			CAlvarioInteractionManager.Instance.delegateMobileLinkAccountResponse -= OnLinkAccountResult;

			// The popup is removed on both outcomes.
			CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));

			if (_response is COkResponse)
			{
				// link procedure successful -> disable portal features
				CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
				CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.SUCCESS;
				CLoginDataManager.Instance.StoreLoginDataIfAllowed();

				CRDialogIds dialogIds = new CRDialogIds("LinkAccountSuccessfulDialog", 
					49, 
					600020);
				// Exit and close-on-OK are turned off, so the flow continues only through
				// OnLinkAccountSuccessfulDialogResult.
				dialogIds.bAllowExit = false;
				dialogIds.bCloseOnOk = false;
				dialogIds.delegateDialogResult += OnLinkAccountSuccessfulDialogResult;

				CLogicManager.Instance.AddLogicExclusive<CDialog>(dialogIds);
			}
			else
			{
				CLoginDataManager.Instance.portalPassword = string.Empty;
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.NOTIFY_USER, _response);
			}
		}

		private void OnLinkAccountSuccessfulDialogResult(CRDialogResult _result)
		{
			// we need the log out of the portal, otherwise the login procedure would be incorrectly executed
			if (this.bLogoutAfterLinkingSuccessful)
			{
				CLoadupManager.Instance.PerformSwitchToTitleScreen();
			}
			else
			{
				CLoadupManager.Instance.PerformRequestUserInfo();
			}
		}

		private void OnLinkAccountDialogResult(CPortalCreateAccountDialogResult _result)
		{
			// Only a confirmed dialog stores the entered data and starts linking; any other result
			// ends the procedure.
			if (_result.loginPressed)
			{
				CLoginDataManager.Instance.portalUsername = _result.username;
				CLoginDataManager.Instance.portalPassword = _result.password;
				CLoginDataManager.Instance.portalEmail = _result.email;
				CLoginDataManager.Instance.storingLoginDataAllowed = _result.allowStoreData;
				BeginLinkProcedure();
			}
		}
	}
}
