/*
 * Runs the platform bridge in a browser, calling page functions through Application.ExternalCall.
 * When added, it creates a persistent receiver GameObject that routes the page's reply to
 * OnParamsReceived. A parameter request starts a ten-second timer that OnUpdateManager counts
 * down. If no reply arrives in time, an ERR_EXTERNAL_INTERFACE error is sent to listeners instead.
 * Logout, exit and reload all hand control back to the page.
 */
using UnityEngine;
using SimpleJSON;

namespace HarborMaster {
    public class CExternalInterfaceManagerWeb : CExternalInterfaceManager {

        //----------------------------------------------------------------------
        // Attributes
        //----------------------------------------------------------------------
        private GameObject receiverGameObject;
        /// <summary>
        /// -1 means no request is pending. A positive value is the number of seconds left to wait
        /// for the page's reply.
        /// </summary>
        private float paramRequestTimer = -1;

        //----------------------------------------------------------------------
        // Methods
        //----------------------------------------------------------------------
        public CExternalInterfaceManagerWeb() {
        }
        protected override void OnAddManager() {
            receiverGameObject = new GameObject("Alvario_MessageReceiver");
            // The receiver keeps a reference back to this manager so it can pass on what the page
            // sends.
            CAlvarioMessageReceiver receiver = receiverGameObject.AddComponent<CAlvarioMessageReceiver>();
            receiver.manager = this;
            // Keeps the receiver alive across scene loads, so a reply still arrives after a scene
            // change.
            GameObject.DontDestroyOnLoad(receiverGameObject);
        }

        public override void OpenUrl(string _url) {
            CDralaviaDebug.Log("Opening Url: " + _url);
            Application.ExternalCall("window.open", _url, "_blank");
        }

        public override void OpenPayment() {
            // Leaves fullscreen first, so the page's payment view is not hidden behind the game.
            if (CMainGUI.currentInstance.IsFullscreenEnabled()) CMainGUI.currentInstance.SetFullscreenEnabled(false);
            Application.ExternalCall("OpenPayment");
        }
        public override void RequestParamsAsync() {
            // The timer is armed before the call, so even an immediate reply clears it.
            paramRequestTimer = 10f;
            Application.ExternalCall("RequestParams");
        }
        internal void OnParamsReceived(JSONNode _json) {
            // Resetting the timer stops the timeout error from firing after a successful reply.
            paramRequestTimer = -1;
            HandleParamsReceived(new CRequestParamsResponse(_json));
        }
        public override void ProcessDeleteAccount() {
            CDralaviaDebug.Log("Showing delete account dialog");
            Application.ExternalCall("DeleteAccount");
        }

        public override void ReloadGame() {
            CDralaviaDebug.Log("Reloading game.");
            Application.ExternalCall("ReloadGame");
        }
        public override void ExitGame() {
            CDralaviaDebug.Log("Exit game (reloading).");
            // Web Client does not need to exit but is loading the portal instead
            Application.ExternalCall("ReloadGame");
        }
        protected override void ConcludeLogout() {
            // Web client requires browsing to the login page
            CDralaviaDebug.Log("Loading logout page.");
            Application.ExternalCall("LoadLogoutPage");
        }
        public override string GetUniqueDeviceIdentifier() {
            return null;
        }

        protected override void OnUpdateManager(float aTimeElapsed) {
            base.OnUpdateManager(aTimeElapsed);
            // wait for responses
            if (paramRequestTimer > 0) {
                // Example: with 0.5-second frames the error fires on the 20th update. The timer is
                // then no longer positive, so it fires only once. A reply that comes after the
                // timeout is still handled, and listeners hear both the error and the parameters.
                paramRequestTimer -= aTimeElapsed;
                if (paramRequestTimer <= 0) {
                    HandleParamsReceived(new CErrorResponse(CErrorResponse.ERR_EXTERNAL_INTERFACE, "CExternalInterfaceManagerWeb: Timeout calling for website ReceiveParams()!"));
                }
            }
        }
    }
}
