/*
 * Defines the platform bridge as an abstract manager with one static instance. AddManager
 * registers either the mobile or the dummy subclass. Parameter loading runs from a subclass's
 * RequestParamsAsync into HandleParamsReceived, which stores the JSON for GetParameter and fires
 * delegateOnReceivedParams. Logout starts at ShowLogoutDialog. A yes answer starts the game
 * service logout, and when it completes the subclass's ConcludeLogout finishes the job.
 */
using System;
using SimpleJSON;


namespace HarborMaster {
    public abstract class CExternalInterfaceManager : CDralaviaManagerBase {
        /// <summary>
        /// Set by the most recently constructed subclass and cleared when the manager is removed.
        /// </summary>
        private static CExternalInterfaceManager instance;
        public static CExternalInterfaceManager Instance { get { return instance; } }
        /// <summary>
        /// Stays null until a CRequestParamsResponse has been handled. GetParameter throws while it
        /// is null.
        /// </summary>
        private JSONNode jsonParams = null;

        /// <summary>
        /// Fires with every response passed to HandleParamsReceived, success or error, so listeners
        /// must check the response type.
        /// </summary>
        public CDralaviaGenericDelegate<Action<CAsyncResponse>> delegateOnReceivedParams = new CDralaviaGenericDelegate<Action<CAsyncResponse>>();

        //----------------------------------------------------------------------
        // Methods
        //----------------------------------------------------------------------
        public CExternalInterfaceManager() {
            instance = this;
        }

        public static void AddManager() {
            // The flag chooses between only these two subclasses. CExternalInterfaceManagerWeb is
            // not registered here.
            if (CRGlobals.EXTERNAL_INTERFACE_ENABLED) {
                CDralaviaMasterManager.Instance.AddManager<CExternalInterfaceManagerMobile>("ExternalInterfaceManager");
            } else {
                CDralaviaMasterManager.Instance.AddManager<CExternalInterfaceManagerDummy>("ExternalInterfaceManager");
            }
        }

        protected override void OnRemoveManager() {
            base.OnRemoveManager();
            instance = null;
        }

        public abstract void OpenUrl(string _url);
        public abstract void OpenPayment();
        public abstract void RequestParamsAsync();
        public abstract void ProcessDeleteAccount();
        public abstract void ReloadGame();
        public abstract void ExitGame();
        protected abstract void ConcludeLogout();
        public abstract string GetUniqueDeviceIdentifier();

        public JSONNode GetParameter(string _key) {
            if (jsonParams == null) {
                throw new GameConfigException("GetParameter() cannot not be called before StartRequestParams() has been completed.");
            }
            // A missing key logs a warning and returns null instead of throwing, so callers must
            // check for null.
            if (jsonParams[_key] == null) {
                CDralaviaDebug.LogWarning("ExternalInterface parameter " + _key + " was requested but is not available.");
                return null;
            }
            return jsonParams[_key];
        }
        protected void HandleParamsReceived(CAsyncResponse _response) {
            // An error response leaves the previously stored parameters unchanged (null if none
            // were received) but is still passed to listeners.
            if (_response is CRequestParamsResponse) {
                jsonParams = ((CRequestParamsResponse)_response).jsonParams;
            }
            delegateOnReceivedParams.fire(_response);
        }
        protected override void OnUpdateManager(float aTimeElapsed) {
            base.OnUpdateManager(aTimeElapsed);
        }
        //----------------------------------------------------------------------
        // Module Methods
        //----------------------------------------------------------------------
        internal void ShowLogoutDialog() {
            CYesNoDialogParams p = new CYesNoDialogParams();
            p.titleLocaId = 10000; // Bestätigung benötigt
            p.descText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11420); // Ausloggen-Fenster
            // Before the tutorial is finished, a second localized paragraph is added to the logout
            // text.
            if (!CQuestManager.Instance.IsTutorialCompleted()) {
                p.descText += "\n\n" + CSingleton<CDralaviaLocaManager>.GetInstance().Get(11421);
            }
            p.delegateDialogResult += OnLogoutDialogResult;
            CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(p);
        }

        private void OnLogoutDialogResult(CYesNoDialogResult _result) {
            if (_result.yesPressed) {
                // The handler is subscribed before BeginLogout is called, so a completion raised
                // during that call is still caught.
                CGameServiceManager.Instance.delegateLogoutComplete += OnLogoutComplete;
                CGameServiceManager.Instance.BeginLogout();
            }
        }

        private void OnLogoutComplete() {
            // Unsubscribing here keeps a later logout from running ConcludeLogout twice.
            CGameServiceManager.Instance.delegateLogoutComplete -= OnLogoutComplete;
            ConcludeLogout();
        }
    }
} // namespace HarborMaster
