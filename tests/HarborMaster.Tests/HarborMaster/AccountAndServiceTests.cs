/*
 * Runs the game's managers against a local game server, reached through the http_proxy variable,
 * to check KPI syncing, error log posting, and the device id with app tracking. The base class
 * starts the server, switches off the Sollafen connection and registers the managers in a fixed
 * order, and its Dispose undoes this. Tests first sign in through RequestUserInfo, which sets
 * UserId; the KPI helpers then pick the server's records by that id. Work advances only as
 * EngineLoop frames run, so asserts wait with RunUntil for what the server received.
 */
using System;
using System.Linq;
using Dralavia.Http;
using Dralavia.Logging;
using Dralavia.Plugins;
using Dralavia.Plugins.Alvario;
using GameServerStandIn;
using HarborMaster.KPI;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// CRGameInit's managers against the server stand-in, for the service jobs that need no harbour.
    /// </summary>
    public abstract class ServiceTestBase : GameServiceTestBase
    {
        protected readonly GameServer Server;
        protected string UserId;

        protected ServiceTestBase()
        {
            Server = GameServer.Start();
            // The http_proxy variable is set before any manager is added, pointing the game's HTTP
            // traffic at the server started above.
            Environment.SetEnvironmentVariable("http_proxy", Server.ProxyUrl);
            CRGlobals.SOLLAFEN_CONNECTION_ENABLED = false; // the code's own switch: CDummySollafenPluginWrapper
            StartGameManagers();
        }

        public override void Dispose()
        {
            // Teardown runs in the reverse of setup: screens and base state go first, then the
            // flag and proxy are restored, and the server stops last.
            ScreenTests.CloseScreens();
            base.Dispose();
            CRGlobals.SOLLAFEN_CONNECTION_ENABLED = true;
            Environment.SetEnvironmentVariable("http_proxy", null);
            Server.Stop();
        }

        /// <summary>
        /// CRGameInit.InitLocalization and StartManager, in their order, without the payment and tween init.
        /// </summary>
        protected static void StartGameManagers()
        {
            CDralaviaMasterManager m = CDralaviaMasterManager.Instance;
            m.AddManager<CLanguageManager>("LanguageManager");
            // The language manager is initialised as soon as it is registered, before any other
            // manager is added.
            CLanguageManager.Instance.Init();
            m.AddManager<CInputManager>("InputManager");
            // AddManager returns the new manager, so the mute applies to the instance just
            // registered.
            m.AddManager<CAudioManager>("AudioManager").SetMuteAllCategories(true);
            // This is set before the GUI manager is added.
            CGuiManager.PreventGuiScalingOnResolutionChange = true;
            m.AddManager<CGuiManager>("GuiManager");
            m.AddManager<CLogicManager>("LogicManager");
            m.AddManager<CLogicQueueManager>("LogicQueueManager");
            m.AddManager<CHTTPLogManager>("HTTPLogManager");
            m.AddManager<CRStaticDataManager>("StaticDataManager");
            m.AddManager<CEntityFactory>("EntityFactory");
            m.AddManager<CEntityManager>("EntityManager");
            m.AddManager<CProductionManager>("ProductionManager");
            m.AddManager<CRPathfindingManager>("PathfindingManager");
            m.AddManager<CHttpRequestManager2>("HttpRequestManager2");
            m.AddManager<CPreferencesManager>("PreferencesManager");
            m.AddManager<CHarborManager>("HarborManager");
            m.AddManager<CVisitManager>("VisitManager");
            m.AddManager<CPlayerManager>("PlayerManager");
            m.AddManager<CWorldManager>("WorldManager");
            m.AddManager<CInventoryManager>("InventoryManager");
            m.AddManager<CGarageManager>("GarageManager");
            // These two register through their own static AddManager rather than a named call on
            // the master.
            CExternalInterfaceManager.AddManager();
            CAlvarioInteractionManager.AddManager();
            m.AddManager<CUserInfoManager>("UserInfoManager");
            m.AddManager<CFriendsManager>("FriendManager");
            m.AddManager<CGameServiceManager>("GameServiceManager");
            m.AddManager<CKPIManager>("KPIManager");
            m.AddManager<CQuestManager>("QuestManager");
            m.AddManager<CAchievementManager>("AchievementManager");
            m.AddManager<CStatisticsManager>("StatisticsManager");
            m.AddManager<CLoginDataManager>("LoginDataManager");
            m.AddManager<CSollafenManager>("SollafenManager");
            m.AddManager<CSollafenLinkAccountProcedureManager>("SollafenLinkAccountProcedureManager");
            m.AddManager<CNewsManager>("NewsManager");
            m.AddManager<CMobileAppTrackingManager>("MobileAppTrackingManager");
            m.AddManager<CLoadupManager>("LoadupManager");
            // This is called once the pathfinding manager is registered, since it goes through
            // that manager's Instance.
            CRPathfindingManager.Instance.AddGridChangedHandler();
            CEntityFactory.Instance.LoadXMLData(); // CLoadupManager.BeginLoadup
        }

        /// <summary>
        /// The loadup's user_info request for this device; the session id goes to the interaction manager.
        /// </summary>
        protected string RequestUserInfo(string _udid)
        {
            CRequestUserInfoParams p = new CRequestUserInfoParams();
            p.deviceId = _udid;
            CAsyncResponse response = null;
            // The handler only stores the response; the frames run by RunUntil deliver it, and the
            // assert fails if none arrives within the limit.
            Action<CAsyncResponse> onUserInfo = r => response = r;
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse += onUserInfo;
            CAlvarioInteractionManager.Instance.RequestUserInfo(p);
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            // The handler is unsubscribed after each request, so handlers holding the locals of
            // finished calls do not pile up on the shared manager.
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse -= onUserInfo;
            // The cast requires a CRequestUserInfoResponse; any other response type throws here.
            CSerializedUserInfo info = ((CRequestUserInfoResponse)response).data;
            CUserInfoManager.Instance.DeSerialize(info);
            CAlvarioInteractionManager.Instance.ChangeSessionId(info.sessionId);
            // UserId must be set before Kpis or KpiTypes are called, because both filter the
            // server's records by it.
            UserId = info.userId;
            return UserId;
        }

        /// <summary>
        /// The KPIs of a type the server stand-in received for this user, their data as sent.
        /// </summary>
        protected JSONNode[] Kpis(KPI.EKPIType _type)
        {
            // Each server record is the user id, a space, then JSON, so cutting UserId.Length + 1
            // characters leaves the JSON; for user "u7", the record "u7 {...}" loses three
            // characters. Records whose "t" equals the type give their "d" node.
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1)))
                .Where(k => k["t"].AsInt == (int)_type).Select(k => k["d"]).ToArray();
        }

        /// <summary>
        /// The KPI types the server stand-in received for this user, in order.
        /// </summary>
        protected int[] KpiTypes()
        {
            // This uses the same parsing as Kpis but keeps only each record's "t", in the order
            // the server stored them.
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1))["t"].AsInt).ToArray();
        }
    }

    /// <summary>
    /// KPIs, error logging and the external interface with app tracking,
    /// on CRGameInit's managers against the server stand-in.
    /// </summary>
    public class AccountAndServiceTests : ServiceTestBase
    {
        /// <summary>
        /// The loadup's anonymous user info and sign-in; the game service then sends what is queued.
        /// </summary>
        private CSignInData SignInAnonymously()
        {
            RequestUserInfo(CLoginDataManager.Instance.GetOrCreateDeviceId());
            CSignInData data = ((CSignInResponse)SignIn()).data;
            StartPlaying();
            return data;
        }

        private static string Form(GameServer.Call _call, string _key)
        {
            string value;
            // A call with no form, or without the key, yields null, so callers can compare values
            // without a lookup exception.
            return _call.Form != null && _call.Form.TryGetValue(_key, out value) ? value : null;
        }

        [Fact]
        public void EveryKpiKindIsSerialisedAndSyncedAndAnIncompleteOneIsRefused()
        {
            SignInAnonymously();
            CKPIManager kpis = CKPIManager.Instance;
            // The last argument is what the server receives as this KPI's "id".
            kpis.AddKPI(new CEntityKPI(EKPIType.SHIP_DESTROYED, 7, 1000000));
            CGarageEntityKPI garage = new CGarageEntityKPI(EKPIType.GARAGE_ENTRY_CLAIMED, EKPIReason.REASON_BUILDING_CONSTRUCTION, 50);
            // The two uids go out as "gu" and "u", beside the amount as "id" and the reason as
            // "r".
            garage.garageEntryUID = 3;
            garage.entityUID = 9;
            kpis.AddKPI(garage);
            kpis.AddKPI(new CCollectionKPI(2));
            kpis.AddKPI(new CQuestKPI(EKPIType.QUEST_COMPLETED, 11, true));
            kpis.AddKPI(new CTravelKPI(CRTypes.EWorldLocation.CYPRUS));
            kpis.AddKPI(new CTravelKPI("friend-1"));
            kpis.AddKPI(new CLevelupKPI(2));
            kpis.AddKPI(new CFriendshipLevelupKPI(3));
            kpis.AddKPI(new CHarborLevelupKPI(1));
            kpis.AddKPI(new CSimpleKPI(EKPIType.EVB_CLAIMED));
            // CPlayerManager fills in the resource KPI: type, old value and the difference really made.
            string rcBefore = CPlayerManager.Instance.RC.ToString();
            // The player manager fills in this KPI's resource type, so it is accepted, unlike the
            // bare one added next.
            CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.RC, 4, false, new CResourceKPI(EKPIReason.REASON_QUEST));
            Assert.Throws<AssertionFailedException>(() => kpis.AddKPI(new CResourceKPI(EKPIReason.REASON_QUEST))); // no resource type

            // Eleven records are expected: the ten KPIs added directly and the resource KPI, while
            // the refused one never reaches the server.
            Assert.True(EngineLoop.RunUntil(() => KpiTypes().Length == 11, 3000));
            // The type values arrive in the order the KPIs were queued, with the two travel KPIs
            // sharing one value and the resource KPI last.
            Assert.Equal(new[] { 8, 19, 11, 10, 12, 12, 1, 2, 3, 13, 0 }, KpiTypes());
            Assert.Equal("1000000", Kpis(EKPIType.SHIP_DESTROYED)[0]["id"].Value);
            JSONNode claimed = Kpis(EKPIType.GARAGE_ENTRY_CLAIMED)[0];
            Assert.Equal(new[] { "50", "7", "3", "9" }, new[] { claimed["id"].Value, claimed["r"].Value, claimed["gu"].Value, claimed["u"].Value });
            Assert.Equal("1", Kpis(EKPIType.QUEST_COMPLETED)[0]["c"].Value);
            // Each travel KPI's "l" is taken when present, else its "r": this gives the location's
            // number for the first and the friend id for the second.
            Assert.Equal(new[] { ((int)CRTypes.EWorldLocation.CYPRUS).ToString(), "friend-1" }, Kpis(EKPIType.TRAVEL).Select(k => k["l"] != null ? k["l"].Value : k["r"].Value).ToArray());
            JSONNode rc = Kpis(EKPIType.RESOURCE)[0];
            // These are the KPI's type, its reason, the amount 4 and the RC value read before the
            // change.
            Assert.Equal(new[] { "1", "2", "4", rcBefore }, new[] { rc["t"].Value, rc["r"].Value, rc["d"].Value, rc["o"].Value });
        }

        [Fact]
        public void ErrorsAreQueuedAndPostedSignedWithinTheLogLimits()
        {
            SignInAnonymously();
            string userId = UserId;
            for (int i = 0; i < 7; i++)
            {
                CGameServiceHelper.HTTPLogError("error " + i, false);
            }
            CGameServiceHelper.HTTPLogError("error 0", false); // already queued
            CHTTPLogManager.Instance.Started = true; // CLoadupManager, once the user info is in

            // Every 5 s the queue (at most 5 entries) goes to errorLogService.php, which keeps only
            // signed batches.
            Assert.True(EngineLoop.RunUntil(() => Server.LogEntries.Count == 5, 300));
            GameServer.Call post = Server.Calls.Single(c => c.Path.EndsWith("errorLogService.php"));
            // Single also asserts that exactly one post has been made so far; its sum must be the
            // MD5 of the msg field followed by CMiscUtils.Calculate of the manager's NAME.
            Assert.Equal(CMiscUtils.MD5(Form(post, "msg") + CMiscUtils.Calculate(CHTTPLogManager.NAME)), Form(post, "sum"));
            JSONNode first = JSON.Parse(Server.LogEntries[0]);
            // The space in "error 0" comes back as "+", as in form encoding; the build id and the
            // signed-in user's id are sent with it.
            Assert.Equal(new[] { "error+0", CRGlobals.BUILD_ID, userId }, new[] { first["d"]["m"].Value, first["d"]["ver"].Value, first["d"]["unr"].Value });

            // After 20 entries the manager stops logging.
            for (int i = 0; i < 20; i++)
            {
                CGameServiceHelper.HTTPLogError("late " + i, true);
            }
            Assert.True(EngineLoop.RunUntil(() => Server.LogEntries.Count == 20, 600));
            // Two hundred further frames after the count reaches 20 show that no later entry is
            // posted.
            EngineLoop.RunFrames(200);
            Assert.Equal(20, Server.LogEntries.Count);
        }

        [Fact]
        public void TheDeviceIdStaysAndTrackingGetsSignInLevelUpAndPayment()
        {
            // With the stored key deleted first, the id read here must match the one a separately
            // created mobile interface returns.
            PlayerPrefs.DeleteKey("RALDARIXMobile_SSID");
            string deviceId = CExternalInterfaceManager.Instance.GetUniqueDeviceIdentifier();
            Assert.Equal(128, deviceId.Length); // SHA512 hex
            Assert.Equal(deviceId, new CExternalInterfaceManagerMobile().GetUniqueDeviceIdentifier());

            // Each recorded call holds the call's name at index 0 and its argument data at index
            // 1.
            MobileAppTrackingPluginWrapper plugin = UnityEngine.Object.FindObjectOfType<MobileAppTrackingPluginWrapper>();
            SignInAnonymously();
            CMobileAppTrackingManager.Instance.Track(UserId, false); // CLoadupManager after the sign-in
            // This adds enough XP to cross a level, which sends the tracking level-up.
            CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.XP, 150, false, new CResourceKPI(EKPIReason.REASON_QUEST));
            // The handler is reset before InitPayment, so a purchase left by another test does not
            // enter this one.
            PaymentTests.HandlerReset.Reset();
            CHMPaymentHandler.Instance.InitPayment();
            GooglePurchase purchase = new GooglePurchase();
            purchase.orderId = "order-1";
            purchase.productId = "rc_package_2";
            purchase.originalJson = "{\"orderId\":\"order-1\",\"productId\":\"rc_package_2\"}";
            GoogleIAB.TestPayNextPurchase(purchase); // only the test's own call lets the store pay
            CHMPaymentHandler.Instance.PurchaseProduct(1);

            // The whole list is compared, so no other tracking call may occur between Init and
            // Payment.
            Assert.Equal(new[] { "Init", "Track", "LevelUp", "Payment" }, plugin.Calls.Select(c => (string)c[0]).ToArray());
            Assert.Equal(UserId, plugin.Calls[1][1]);
            Assert.Equal(1, ((object[])plugin.Calls[2][1])[0]); // levels.xml level 1 at 100 XP
            Assert.Equal("rc_package_2", ((CMobileAppTrackingPurchaseEvent)((object[])plugin.Calls[3][1])[0]).packageId);
            // The saved purchase data is deleted along with the handler reset, so neither carries
            // into later tests.
            PlayerPrefs.DeleteKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA);
            PaymentTests.HandlerReset.Reset(); // its open purchase would be sent again by a later test's harbour
        }
    }
}
