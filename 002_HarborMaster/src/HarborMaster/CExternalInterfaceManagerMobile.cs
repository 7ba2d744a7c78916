/*
 * Runs the platform bridge on mobile. It opens URLs through Unity and shows the payment dialog, or
 * a not-yet-available notice. It delivers an empty parameter set and derives the device id with a
 * salt. Account deletion is a chain of dialog and network callbacks. Anonymous users confirm with
 * yes/no. Identified users re-enter their password, which is checked by a login. Both paths end in
 * a delete request, a result dialog and a reload. ReloadGame goes to portal login when enough
 * stored credentials exist, otherwise to the title screen.
 */
using Dralavia.Plugins.Alvario;
using UnityEngine;
using SimpleJSON;

namespace HarborMaster {
    public class CExternalInterfaceManagerMobile : CExternalInterfaceManager {

        /// <summary>
        /// Passed as the salt to UniqueIdentifier when the device id is built.
        /// </summary>
        public static string UDID_SALT = "YOUR_UDID_SALT";

        //----------------------------------------------------------------------
        // Methods
        //----------------------------------------------------------------------
        public CExternalInterfaceManagerMobile() {
            // Logs the device identifier as soon as the manager is built.
            CDralaviaDebug.Log("UDID: " + GetUniqueDeviceIdentifier());
        }

        public override void OpenUrl(string _url) {
            CDralaviaDebug.Log("Opening Url: " + _url);
            Application.OpenURL(_url);
        }

        public override void OpenPayment() {
            if (CHMPaymentHandler.Instance.IsPaymentInitialized) {
                CPaymentDialog.OpenDialog();
            } else {
                // payment products have not been fetched yet
                CRDialogIds dialogIds = new CRDialogIds("PaymentNotYetAvail", 11200, 96); // title and desc. loca ids
                CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogIds);
            }
        }

        private CLogic pendingLogic;
        public override void RequestParamsAsync() {
            CTweenUtils.CallDelayed(DeliverParams);
        }

        /// <summary>
        /// The anonymous path leads to OnDeleteAccountConfirmResult. The identified path leads to
        /// OnPasswordConfirmResult and then OnPasswordLoginResponse. Both reach
        /// OnDeleteAccountResponse.
        /// </summary>
        public override void ProcessDeleteAccount() {
            CDralaviaDebug.Log("Mobile: ProcessDeleteAccount");
            if (CUserInfoManager.Instance.IsAnonymous) {
                // offer deleting the account without password confirmation
                CYesNoDialogParams p = new CYesNoDialogParams();
                p.identifier = "DeleteAccountRequesterDialog"; // needed for closing
                p.titleLocaId = 10110;
                p.descLocaId = 207;
                CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(p);
                p.delegateDialogResult += OnDeleteAccountConfirmResult;
            } else {
                // show dialog for confirming password of identified user
                CPasswordConfirmDialogParams p = new CPasswordConfirmDialogParams();
                // Localization ids 206 and 207 appear both here and in the anonymous dialog, so
                // the two paths share their texts.
                p.titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(206);
                p.descText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(207);
                p.subDescText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(214);
                p.yesButtonText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(206);
                CLogicManager.Instance.AddLogicExclusive<CPasswordConfirmDialog>(p);
                p.delegateDialogResult += OnPasswordConfirmResult;
            }
        }

        /// <summary>
        /// Logs out of the portal and clears the stored login data before reloading. ReloadGame
        /// then decides from the login data that is left.
        /// </summary>
        protected override void ConcludeLogout() {
            CDralaviaDebug.Log("Mobile: ConcludeLogout()");
            CSollafenManager.Instance.Logout();
            CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.NONE;
            CLoginDataManager.Instance.ClearAndStoreLoginData();
            ReloadGame();
        }

        public override string GetUniqueDeviceIdentifier() {
            return UniqueIdentifier.Instance.GetUniqueDeviceIdentifier(true, UDID_SALT);
        }


        //****************** AccountDelete


        private void OnPasswordConfirmResult(CPasswordConfirmDialogResult _result) {
            // Game service updating is switched off for the rest of the deletion. Every failure
            // branch and the final feedback close turn it back on.
            if (_result.yesPressed) {
                CWaitingInfoPopupParams p = new CWaitingInfoPopupParams("DeletingAccountInfo", CSingleton<CDralaviaLocaManager>.GetInstance().Get(11422));
                CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(p);
                CGameServiceManager.Instance.updatingEnabled = false;
                // Subscribes before Login so the response is always caught. The handler
                // unsubscribes itself on its first call.
                CSollafenManager.Instance.delegateLoginResponse += OnPasswordLoginResponse;
                // login with password
                CSollafenManager.Instance.Login(CLoginDataManager.Instance.portalUsername, _result.passwordEntered);
            }
        }
        private void OnPasswordLoginResponse(CAsyncResponse _response) {
            CSollafenManager.Instance.delegateLoginResponse -= OnPasswordLoginResponse;
            // Any response other than COkResponse is treated as a CErrorResponse, and its text
            // becomes the dialog description.
            if (_response is COkResponse) {
                CDralaviaDebug.Log("Delete account: Password confirmation: ok");
                CAlvarioInteractionManager.Instance.delegateMobileDeleteAccountResponse += OnDeleteAccountResponse;
                CAlvarioInteractionManager.Instance.RequestMobileDeleteAccount();
            } else {
                CDralaviaDebug.Log("Delete account: Password confirmation: failed");
                CRDialogIds d = new CRDialogIds("DeleteAccountPasswordConfirmFailedDialog");
                d.TitleLocaId = 11200;
                d.DescriptionText = ((CErrorResponse)_response).errorText;
                // Closes the waiting popup and turns updating back on before showing the failure,
                // which returns the game to normal play.
                CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));
                CGameServiceManager.Instance.updatingEnabled = true;
                CLogicManager.Instance.AddLogicExclusive<CDialog>(d);
            }
        }
        private void OnDeleteAccountConfirmResult(CYesNoDialogResult _result) {
            if (_result.yesPressed) {
                // Matches the start of the password path, but sends the delete request at once
                // with the anonymous session.
                CWaitingInfoPopupParams p = new CWaitingInfoPopupParams("DeletingAccountInfo", CSingleton<CDralaviaLocaManager>.GetInstance().Get(11422));
                CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(p);
                CGameServiceManager.Instance.updatingEnabled = false;
                // request deleting account with an anonymous session
                CAlvarioInteractionManager.Instance.delegateMobileDeleteAccountResponse += OnDeleteAccountResponse;
                CAlvarioInteractionManager.Instance.RequestMobileDeleteAccount();
            }
        }
        /// <summary>
        /// Always closes the waiting popup. On success it clears login data, logs out and reloads
        /// only after the user closes the info dialog. On failure it shows the error code, turns
        /// updating back on and does not reload.
        /// </summary>
        private void OnDeleteAccountResponse(CAsyncResponse _response) {
            CAlvarioInteractionManager.Instance.delegateMobileDeleteAccountResponse -= OnDeleteAccountResponse;
            CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));
            CRDialogIds d = new CRDialogIds("DeleteAccountFeedbackDialog");
            if (_response is COkResponse) {
                CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.NONE;
                CLoginDataManager.Instance.ClearAndStoreLoginData();
                CSollafenManager.Instance.Logout();
                d.TitleLocaId = 10000; // Information
                d.DescriptionLocaId = 213; // "The account has been deleted."
                d.delegateDialogResult += OnDeleteAccountFeedbackClosed;
            } else {
                // use texts from pop dialog above and show the error response as modified dialog
                d.TitleLocaId = 11200; // Fehler
                // The error code is inserted into localized text 11202.
                d.DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11202, ((CErrorResponse)_response).errorCode.ToString()); // Allgemeiner Fehler 
                CGameServiceManager.Instance.updatingEnabled = true;
            }
            CLogicManager.Instance.AddLogicExclusive<CDialog>(d);
        }
        /// <summary>
        /// Turns updating back on, sets the game service to DISABLED and then reloads.
        /// </summary>
        private void OnDeleteAccountFeedbackClosed(CRDialogResult _result) {
            CGameServiceManager.Instance.updatingEnabled = true;
            CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
            ReloadGame();
        }
        public override void ReloadGame() {
            CDralaviaDebug.Log("Mobile: ReloadGame()");
            bool enoughLoginData = false;
            // Anonymous users need a stored device id to log in again. Identified users need both
            // a username and a password.
            if (CUserInfoManager.Instance.IsAnonymous) {
                enoughLoginData = CLoginDataManager.Instance.HasDeviceId();
            } else {
                enoughLoginData = CLoginDataManager.Instance.HasUsernameAndPassword();
            }
            if (enoughLoginData) {
                CLoadupManager.Instance.PerformPortalLogin();
            } else {
                CLoadupManager.Instance.PerformSwitchToTitleScreen();
            }
        }
        public override void ExitGame() {
            CDralaviaDebug.Log("Mobile: ExitGame()");
            Application.Quit();
        }

        /// <summary>
        /// Same empty delivery as the dummy, so GetParameter returns null for every key on mobile.
        /// </summary>
        private void DeliverParams() {
            JSONNode json = new JSONClass();
            HandleParamsReceived(new CRequestParamsResponse(json));
        }
    }
}
