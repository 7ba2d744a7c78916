/*
 * Tests the payment handler in two cases. In the first, InitPayment reads the packages and offers
 * three products with their identifiers, diamond amounts and prices. In the second, a purchase the
 * store does not pay queues the failure logic, stores no purchase data and leaves the player's RC
 * unchanged. The constructor and Dispose both clear the handler singleton through HandlerReset and
 * delete the saved purchase key, so every test builds a fresh handler and starts with no pending
 * purchase.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// In-app payment against the billing stand-in (stubs/Billing), which pays nothing
    /// unless the test says so. Data: Assets/Resources/Data/payment_packages.xml. The paid purchase
    /// through the game: AccountJobsTests.
    /// </summary>
    public class PaymentTests : GameServiceTestBase
    {
        public PaymentTests()
        {
            // The reset runs before the test body, so a handler left by an earlier test is never
            // reused. Deleting the key lets the HasKey check after the failed purchase prove that
            // this test stored nothing.
            HandlerReset.Reset();
            PlayerPrefs.DeleteKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA);
        }

        public override void Dispose()
        {
            // Screens are closed before base disposal; the same reset as the constructor follows,
            // so the next test also starts without a handler or a saved purchase.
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
            // The identifiers come back in package order; the next line checks the diamonds 10, 50
            // and 120 in that same order.
            Assert.Equal(new[] { "rc_package_1", "rc_package_2", "rc_package_3" }, handler.GetProductIdentifiers());
            Assert.Equal(new[] { 10, 50, 120 }, handler.products.Select(p => p.Diamonds));
            // Each offered product shows the price text its store product formats.
            Assert.All(handler.products, p => Assert.Equal(p.Product.FormattedPrice, p.FormattedPrice));
        }

        [Fact]
        public void APurchaseTheStoreDoesNotPayFailsAndStoresNothing()
        {
            // The local service type is set before StartManagers, so the managers start with it.
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();
            // The player is loaded from the sign-in answer, so RC holds a real balance to compare
            // after the purchase.
            CPlayerManager.Instance.OnDeSerialize(((CSignInResponse)SignIn()).data.game.player);
            int rc = CPlayerManager.Instance.RC;
            CHMPaymentHandler handler = CHMPaymentHandler.Instance;
            handler.InitPayment();

            handler.PurchaseProduct(1);
            // One handler Update and five frames let the refused purchase's outcome reach the
            // logic queue.
            handler.Update();
            EngineLoop.RunFrames(5);

            Assert.True(CLogicQueueManager.Instance.IsLogicQueuedOrActive("PaymentIAPFailed"));
            Assert.False(PlayerPrefs.HasKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA));
            // After the failure the handler is still ready, and RC is the same as before the
            // purchase.
            Assert.True(handler.IsPaymentReady);
            Assert.Equal(rc, CPlayerManager.Instance.RC);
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
            // The handler is added before the request goes out, so the answer cannot arrive
            // unheard; it is removed again once the answer is in.
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse += onUserInfo;
            CAlvarioInteractionManager.Instance.RequestUserInfo(login);
            // Fails the test if no answer comes within the limit of 600.
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse -= onUserInfo;
            CSerializedUserInfo info = ((CRequestUserInfoResponse)response).data;
            // The reply's session id replaces the current one, so later requests run in this
            // user's session.
            CAlvarioInteractionManager.Instance.ChangeSessionId(info.sessionId);
            return info.userId;
        }

        /// <summary>
        /// Drops the handler singleton, so each test builds it (and PaymentCommunication) anew.
        /// </summary>
        internal sealed class HandlerReset : CHMPaymentHandler
        {
            public static void Reset()
            {
                // Clearing the static instance field makes the next Instance access build a new
                // handler.
                s_Instance = null;
            }
        }
    }
}
