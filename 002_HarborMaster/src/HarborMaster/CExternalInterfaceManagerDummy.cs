/*
 * Provides a no-platform implementation. It opens URLs through Unity, delivers an empty parameter
 * set on a delay, and returns null as the device id. Its payment, account deletion and logout
 * members do nothing, while ReloadGame and ExitGame only log.
 */
using SimpleJSON;
using UnityEngine;

namespace HarborMaster {
    public class CExternalInterfaceManagerDummy : CExternalInterfaceManager {

        public override void OpenUrl(string _url) {
            CDralaviaDebug.Log("Opening Url: " + _url);
            Application.OpenURL(_url);
        }
        public override void OpenPayment() {
        }
        public override void RequestParamsAsync() {
            // The delivery is deferred through CTweenUtils.CallDelayed rather than called
            // directly, so listeners get the response after this call has returned.
            CTweenUtils.CallDelayed(DeliverParams);
        }

        public override void ProcessDeleteAccount() {
        }
        public override void ReloadGame() {
            CDralaviaDebug.Log("Dummy: ReloadGame()");
        }
        public override void ExitGame() {
            CDralaviaDebug.Log("Dummy: ExitGame()");
        }
        protected override void ConcludeLogout() {
        }
        public override string GetUniqueDeviceIdentifier() {
            return null;
        }

        private void DeliverParams() {
            // With an empty object, GetParameter works but logs a warning and returns null for
            // every key.
            JSONNode json = new JSONClass();
            HandleParamsReceived(new CRequestParamsResponse(json));
        }
    }
}
