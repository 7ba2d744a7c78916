using System;
using System.Linq;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// In-app payment (issue 10) against the billing stand-in (stubs/Billing), which pays nothing
    /// unless the test says so. Data: Assets/Resources/Data/payment_packages.xml.
    /// </summary>
    public class PaymentTests : GameServiceTestBase
    {
        public PaymentTests()
        {
            HandlerReset.Reset();
            PlayerPrefs.DeleteKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA);
        }

        public override void Dispose()
        {
            ScreenTests.CloseScreens();
            base.Dispose();
            HandlerReset.Reset();
            PlayerPrefs.DeleteKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA);
        }

        [Fact]
        public void InitPaymentReadsThePackagesAndOffersTheirProducts()
        {
            CHMPaymentHandler handler = CHMPaymentHandler.Instance;
            handler.InitPayment();

            Assert.True(handler.IsPaymentReady);
            Assert.Equal(new[] { "rc_package_1", "rc_package_2", "rc_package_3" }, handler.GetProductIdentifiers());
            Assert.Equal(new[] { 10, 50, 120 }, handler.products.Select(p => p.Diamonds));
            Assert.All(handler.products, p => Assert.Equal(p.Product.FormattedPrice, p.FormattedPrice));
        }

        [Fact]
        public void APurchaseTheStoreDoesNotPayFailsAndStoresNothing()
        {
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();
            CPlayerManager.Instance.OnDeSerialize(((CSignInResponse)SignIn()).data.game.player);
            int rc = CPlayerManager.Instance.RC;
            CHMPaymentHandler handler = CHMPaymentHandler.Instance;
            handler.InitPayment();

            handler.PurchaseProduct(1);
            handler.Update();
            EngineLoop.RunFrames(5);

            Assert.True(CLogicQueueManager.Instance.IsLogicQueuedOrActive("PaymentIAPFailed"));
            Assert.False(PlayerPrefs.HasKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA));
            Assert.True(handler.IsPaymentReady);
            Assert.Equal(rc, CPlayerManager.Instance.RC);
        }

        [Fact]
        public void APaidPurchaseIsSentToThePaymentServerAndOnlyItsOkAddsThePackagesRCOnce()
        {
            GameServer server = GameServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
            try
            {
                StartManagers();
                CDralaviaMasterManager.Instance.AddManager<global::Dralavia.Plugins.CMobileAppTrackingManager>("MobileAppTrackingManager");
                string userId = RequestUserInfo("device-pay");
                CSerializedPlayer player = new CSerializedPlayer();
                player.rc = 5;
                server.SetGame(userId, "{\"d\":" + player.ToJSON().ToString() + "}");
                CHMPaymentHandler handler = CHMPaymentHandler.Instance;
                handler.InitPayment();
                // What the loadup sets: the service location's "ovr" and the user's payment data.
                PaymentCommunication.Instance.useLocalDummyBackend = true;
                PaymentCommunication.Instance.SetUserData("7", "en", "1", userId);

                string receipt = Buy(handler, "GPA.1");
                handler.Update();
                Assert.True(EngineLoop.RunUntil(() => !PlayerPrefs.HasKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA), 600));
                GameServer.Call payment = server.Calls.Single(c => c.Path.EndsWith("/mobilepay.php"));
                Assert.Equal("rc_package_2", payment.Form["packid"]);
                Assert.Equal(userId, payment.Form["user"]);
                Assert.Equal(receipt, payment.Form["request"]);
                Assert.Equal(5, SignedInRC());

                server.PaymentAnswer = "ok";
                Buy(handler, "GPA.2");
                handler.Update();
                Assert.True(EngineLoop.RunUntil(() => !PlayerPrefs.HasKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA), 600));
                handler.Update();
                EngineLoop.RunFrames(30);
                Assert.Equal(2, server.Calls.Count(c => c.Path.EndsWith("/mobilepay.php")));
                Assert.True(CLogicQueueManager.Instance.IsLogicQueuedOrActive("PaymentSuccess"));
                Assert.Equal(55, SignedInRC()); // payment_packages.xml: rc_package_2 gives 50 RC
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", null);
                server.Stop();
            }
        }

        /// <summary>
        /// A purchase the store pays because the test says so; returns the receipt stored for the
        /// payment server.
        /// </summary>
        private static string Buy(CHMPaymentHandler _handler, string _orderId)
        {
            GooglePurchase purchase = new GooglePurchase();
            purchase.orderId = _orderId;
            purchase.productId = "rc_package_2";
            purchase.originalJson = "{\"orderId\":\"" + _orderId + "\",\"productId\":\"rc_package_2\"}";
            purchase.signature = "signature-" + _orderId;
            GoogleIAB.TestPayNextPurchase(purchase);
            _handler.PurchaseProduct(1);
            JSONNode stored = JSON.Parse(PlayerPrefs.GetString(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA, "{}"));
            Assert.Equal("rc_package_2", stored["id"].Value);
            JSONNode receipt = JSON.Parse(stored["rcpt"].Value);
            Assert.Equal(purchase.originalJson, receipt["json"].Value);
            Assert.Equal(purchase.signature, receipt["signature"].Value);
            return stored["rcpt"].Value;
        }

        /// <summary>
        /// user_info as the loadup does it; returns the user id, the session takes the answer.
        /// </summary>
        internal static string RequestUserInfo(string _udid)
        {
            CRequestUserInfoParams login = new CRequestUserInfoParams();
            login.deviceId = _udid;
            CAsyncResponse response = null;
            Action<CAsyncResponse> onUserInfo = r => response = r;
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse += onUserInfo;
            CAlvarioInteractionManager.Instance.RequestUserInfo(login);
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse -= onUserInfo;
            CSerializedUserInfo info = ((CRequestUserInfoResponse)response).data;
            CAlvarioInteractionManager.Instance.ChangeSessionId(info.sessionId);
            return info.userId;
        }

        private static int SignedInRC()
        {
            CGameServiceManager.Instance.ClearAndReset();
            return ((CSignInResponse)SignIn()).data.game.player.rc;
        }

        /// <summary>
        /// Drops the handler singleton, so each test builds it (and PaymentCommunication) anew.
        /// </summary>
        internal sealed class HandlerReset : CHMPaymentHandler
        {
            public static void Reset()
            {
                s_Instance = null;
            }
        }
    }
}
