using System;
using System.Linq;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The account's jobs, entered from the program's start (HarbourTestBase): news, ship
    /// transfers between friends, the portal account and payment credit.
    /// </summary>
    public class AccountJobsTests : HarbourTestBase
    {
        /// <summary>
        /// The profile menu: the harbour's and the account's texts, the sections and their buttons.
        /// </summary>
        internal static readonly string[] ProfileMenu = { "TB_HarborName:CGuiTextBox", "TB_ProfileName:CGuiTextBox", "TB_PortalId:CGuiTextBox", "TB_UserId:CGuiTextBox",
            "TB_UserLevel:CGuiTextBox", "TB_UserXP:CGuiTextBox", "TB_UserXPNeed:CGuiTextBox", "TB_UserDate:CGuiTextBox", "TB_LoginDate:CGuiTextBox",
            "TB_UserVersion:CGuiTextBox", "ImgAvatar:CGuiImage", "Anchor:CGuiElement", "SectionConnect:CGuiElement", "SectionConnect/BtnConnect:CGuiButton",
            "SectionDelete:CGuiElement", "SectionDelete/BtnDelete:CGuiButton", "BtnClose:CGuiButton" };

        public AccountJobsTests()
        {
            MoreScenes["NewsDialog"] = new[] { "TB_smallDialogTitel:CGuiTextBox", "NewsImage:CGuiElement", "TB_Info:CGuiTextBox", "TB_Info_Big:CGuiTextBox",
                "ScrollArea_Small:CGuiScrollArea", "ScrollArea_Big:CGuiScrollArea", "BtnUp:CGuiButton", "BtnDown:CGuiButton",
                "BtnUp_Big:CGuiButton|m_EventIdentifier=BtnUp", "BtnDown_Big:CGuiButton|m_EventIdentifier=BtnDown",
                "GuiButton_CloseBg:CGuiButton|m_EventIdentifier=BtnBGClose", "BtnExit:CGuiButton" };
            MoreScenes["MainGUI"] = new[] { "BtnProfile:CGuiButton", "LogoutBtn:CGuiButton", "addCoins:CGuiButton" };
            MoreScenes["PaymentDialog"] = new[] { "PaymentBG:CGuiElement", "BtnClose:CGuiButton" };
            MoreScenes["ProfileMenu"] = ProfileMenu;
            // An element named "TB_GTC/DataPrivacyStatement" (the name the dialog looks up), first: Btn_Box finds its check box.
            MoreScenes["LoginCreateAccount_Dialog"] = new[] { "TB_GTC\\/DataPrivacyStatement:CGuiTextBox",
                "TB_GTC\\/DataPrivacyStatement/Btn_Box:CGuiButton|m_EventIdentifier=BtnBoxGTC", "TB_GTC\\/DataPrivacyStatement/Btn_Box/Harken:CGuiElement",
                "TB_UserName:CGuiTextBox", "TB_UserName/TB_Input:CGuiTextBox", "TB_UserName/Tb_Username_Error:CGuiTextBox",
                "TB_UserPassword:CGuiTextBox", "TB_UserPassword/TB_Input:CGuiTextBox", "TB_UserPassword/Tb_Passwort_Error:CGuiTextBox",
                "TB_UserEmail:CGuiTextBox", "TB_UserEmail/TB_Input:CGuiTextBox", "TB_UserEmail/Tb_EMail_Error:CGuiTextBox",
                "TB_SaveData:CGuiTextBox", "TB_SaveData/Btn_Box:CGuiButton|m_EventIdentifier=BtnBoxSaveData", "TB_SaveData/Btn_Box/Harken:CGuiElement",
                "Btn_UserName:CGuiButton", "Btn_UserPassword:CGuiButton", "Btn_Email:CGuiButton", "BtnLogin:CGuiButton" };
            MoreScenes["Login_Dialog"] = new[] { "TB_UserName:CGuiTextBox", "TB_UserName/TB_Input:CGuiTextBox", "TB_UserPassword:CGuiTextBox",
                "TB_UserPassword/TB_Input:CGuiTextBox", "TB_PWforgotten:CGuiTextBox", "TB_SaveData:CGuiTextBox",
                "TB_SaveData/Btn_Box:CGuiButton|m_EventIdentifier=BtnBox", "TB_SaveData/Btn_Box/Harken:CGuiElement",
                "Btn_UserName:CGuiButton", "Btn_UserPassword:CGuiButton", "BtnLogin:CGuiButton" };
            MoreScenes["WaitingInfoPopup"] = new[] { "TB_Info:CGuiTextBox" };
            MoreScenes["PasswordConfirmDialog"] = new[] { "TB_Title:CGuiTextBox", "TB_Desc:CGuiTextBox", "TB_SubDesc:CGuiTextBox", "TB_BtnYes:CGuiTextBox",
                "TB_Password:CGuiTextBox", "Btn_TextBox:CGuiButton", "BtnYes:CGuiButton" };
        }

        /// <summary>
        /// A news item as get_news.php holds it, running from an hour ago for a day.
        /// </summary>
        private static string News(int _id, string _frequency)
        {
            int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            return "{\"_id\":" + _id + ",\"begin\":{\"sec\":" + (now - 3600) + "},\"end\":{\"sec\":" + (now + 86400) + "},\"imagelink\":\"\",\"topic\":\"News " + _id
                + "\",\"message\":\"Harbour news " + _id + "\",\"frequency\":\"" + _frequency + "\"}";
        }

        /// <summary>
        /// The news dialogs shown one after another, each closed by its own button; their titles.
        /// </summary>
        private static string[] CloseNews()
        {
            var titles = new System.Collections.Generic.List<string>();
            while (EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CGuiLogicNews>() != null, 30))
            {
                CGuiLogicNews news = Started<CGuiLogicNews>();
                titles.Add(news.FindElement<CGuiTextBox>("TB_smallDialogTitel").Text);
                Press(news, "BtnExit");
                Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CGuiLogicNews>() != news, 30));
            }
            return titles.ToArray();
        }

        /// <summary>
        /// ProfileMenu BtnConnect on an anonymous harbour: the create-account dialog, its fields typed
        /// in, the terms ticked, then the link procedure's success dialog, whose OK reloads the harbour.
        /// </summary>
        private void LinkAccount(string _name, string _password)
        {
            Press(CMainGUI.currentInstance, "BtnProfile");
            Press(Started<CProfileMenu>(), "BtnConnect");
            CPortalCreateAccountDialog create = Started<CPortalCreateAccountDialog>();
            Press(create, "Btn_UserName");
            Type(_name);
            Press(create, "Btn_Email");
            Type(_name + "@mail.example");
            Press(create, "Btn_UserPassword");
            Type(_password);
            Press(create, "Btn_Box");
            Press(create, "BtnLogin");
            CDialog linked = null;
            Assert.True(EngineLoop.RunUntil(() => (linked = CLogicManager.Instance.GetLogic<CDialog>()) != null && linked.m_bStarted, 600));
            Assert.Equal("LinkAccountSuccessfulDialog", linked.Identifier);
            Press(linked, "GuiButton_Ok");
        }

        /// <summary>
        /// The title screen's BtnLogin: the portal login dialog, the name and password typed in, login.
        /// </summary>
        private static void PortalLogin(string _name, string _password)
        {
            Press(Started<CTitleScreen>(), "BtnLogin");
            CPortalLoginDialog login = Started<CPortalLoginDialog>();
            Press(login, "Btn_UserName");
            Type(_name);
            Press(login, "Btn_UserPassword");
            Type(_password);
            Press(login, "BtnLogin");
        }

        [Fact]
        public void AnAnonymousHarbourIsLinkedLogsOutAndComesBackOnlyWithTheRightPassword()
        {
            string name = "captain" + Guid.NewGuid().ToString("N").Substring(0, 8);
            StartHarbour(Save(800, 10, 100));
            string anonymous = UserId;
            Assert.True(CUserInfoManager.Instance.IsAnonymous);

            LinkAccount(name, "harbour7");
            HarbourUp();
            Assert.Equal(anonymous, UserId);
            Assert.False(CUserInfoManager.Instance.IsAnonymous);
            Assert.NotNull(CEntityManager.Instance.HarborMasterOffice);

            // A muted sound, then MainGUI LogoutBtn, yes: what is queued is sent, the login data goes and the title screen comes.
            Press(CMainGUI.currentInstance, "SFXButton");
            Press(CMainGUI.currentInstance, "LogoutBtn");
            Press(Started<CYesNoDialog>(), "GuiButton_Yes");
            Started<CTitleScreen>();
            Assert.True(JSON.Parse(Server.GetGame(UserId))["x"]["s"].AsBool);
            Assert.False(CLoginDataManager.Instance.HasUsernameAndPassword());

            // The next start, a wrong password: the loadup's failure branch clears it and shows the error, whose OK leads back to the title screen.
            Restart();
            PortalLogin(name, "harbour8");
            CDialog error = Started<CDialog>();
            Assert.Equal("ServiceErrorReportDialog", error.Identifier);
            Assert.Equal(CLoginDataManager.ELastLogin.FAILED, CLoginDataManager.Instance.lastLogin);
            Assert.Equal(string.Empty, CLoginDataManager.Instance.portalPassword);
            Press(error, "GuiButton_Ok");

            PortalLogin(name, "harbour7");
            HarbourUp();
            Assert.Equal(anonymous, UserId);
            Assert.NotNull(CEntityManager.Instance.HarborMasterOffice);
        }

        [Fact]
        public void AnAnonymousHarbourSignsInAgainAfterAFatalServiceError()
        {
            StartHarbour(Save(800, 10, 100));
            string anonymous = UserId;
            CGameLogic first = CGameLogic.currentInstance;

            // The server's answers fail their checksum: the next update's error is fatal, and its OK reloads the game.
            Server.BreakChecksum = true;
            CDialog error = null;
            Assert.True(EngineLoop.RunUntil(() => (error = CLogicManager.Instance.GetLogic<CDialog>()) != null && error.m_bStarted, 3000));
            Assert.Equal("ServiceErrorReportDialog", error.Identifier);
            Server.BreakChecksum = false;
            Press(error, "GuiButton_Ok");
            Assert.True(EngineLoop.RunUntil(() => CGameLogic.currentInstance != first, 3000));
            HarbourUp();
            Assert.Equal(anonymous, UserId);
        }

        [Fact]
        public void ALinkedAccountIsDeletedAfterItsPasswordIsConfirmed()
        {
            string name = "captain" + Guid.NewGuid().ToString("N").Substring(0, 8);
            StartHarbour(Save(800, 10, 100));
            LinkAccount(name, "harbour7");
            HarbourUp();

            // ProfileMenu BtnDelete: the password typed into the confirm dialog, yes.
            Press(CMainGUI.currentInstance, "BtnProfile");
            Press(Started<CProfileMenu>(), "BtnDelete");
            CPasswordConfirmDialog confirm = Started<CPasswordConfirmDialog>();
            Press(confirm, "Btn_TextBox");
            Type("harbour7");
            Press(confirm, "BtnYes");
            CDialog deleted = null;
            Assert.True(EngineLoop.RunUntil(() => (deleted = CLogicManager.Instance.GetLogic<CDialog>()) != null && deleted.m_bStarted, 600));
            Assert.Equal("DeleteAccountFeedbackDialog", deleted.Identifier);
            Assert.Contains(Server.Calls, c => c.Query.Contains("cmd=delete"));
            Assert.Null(Server.GetGame(UserId));
            Press(deleted, "GuiButton_Ok");
            Started<CTitleScreen>();
            Assert.Equal(CLoginDataManager.ELastLogin.NONE, CLoginDataManager.Instance.lastLogin);
            Assert.Equal(string.Empty, CLoginDataManager.Instance.portalUsername);
        }

        /// <summary>
        /// The store pays the order (the test's own call), then MainGUI's add-RC button and the payment
        /// dialog's second pack; returns the identifier of the dialog that tells the payment server's answer.
        /// </summary>
        private static string BuySecondPack(string _orderId)
        {
            GooglePurchase purchase = new GooglePurchase();
            purchase.orderId = _orderId;
            purchase.productId = "rc_package_2";
            purchase.originalJson = "{\"orderId\":\"" + _orderId + "\",\"productId\":\"rc_package_2\"}";
            purchase.signature = "signature-" + _orderId;
            GoogleIAB.TestPayNextPurchase(purchase);
            Press(CMainGUI.currentInstance, "addCoins");
            Press(Started<CPaymentDialog>(), "GuiButton_TemplatePayment(Clone)1");
            CDialog answer = null;
            Assert.True(EngineLoop.RunUntil(() => (answer = CLogicManager.Instance.GetLogic<CDialog>()) != null && answer.m_bStarted, 600));
            Press(answer, "GuiButton_Ok");
            return answer.Identifier;
        }

        [Fact]
        public void APaidPackageCreditsItsRCOnceAtTheNextSignInOnlyIfThePaymentServerSaysOk()
        {
            CSerializedGame save = Save(800, 10, 100);
            save.player.rc = 5;
            StartHarbour(save);
            Assert.Equal("PaymentRefused", BuySecondPack("GPA.6"));
            Server.PaymentAnswer = "ok";
            Assert.Equal("PaymentSuccess", BuySecondPack("GPA.7"));
            Assert.Equal(5, CPlayerManager.Instance.RC);
            GameServer.Call payment = Server.Calls.Last(c => c.Path.EndsWith("/mobilepay.php"));
            Assert.Equal(new[] { "rc_package_2", UserId }, new[] { payment.Form["packid"], payment.Form["user"] });

            Restart();
            HarbourUp();
            Assert.Equal(55, CPlayerManager.Instance.RC); // payment_packages.xml: rc_package_2 gives 50 RC
            Restart();
            HarbourUp();
            Assert.Equal(55, CPlayerManager.Instance.RC);
            Assert.Equal(2, Server.Calls.Count(c => c.Path.EndsWith("/mobilepay.php")));
        }

        [Fact]
        public void TwoNewsShowOnceTheHarbourIsUpAndAClosedOneStaysAwayWithinItsFrequency()
        {
            Server.AddNews(News(1, "Daily"));
            Server.AddNews(News(2, "Once"));
            StartHarbour(Save(800, 10, 100));
            Assert.Equal(new[] { "News 1", "News 2" }, CloseNews());

            Server.AddNews(News(3, "Weekly"));
            Restart();
            HarbourUp();
            Assert.Equal(new[] { "News 3" }, CloseNews());
        }

        /// <summary>
        /// Player A (device "a") sends its small cargo ship (uid 2) from its pier to friend B (device "b",
        /// whose harbour is _saveB); B's keep-alive brings it in: the visitor in B's running harbour.
        /// </summary>
        private CEntityShip SendShipToFriend(CSerializedGame _saveB, out string _a)
        {
            // Player A: a small cargo ship ready to depart from its pier.
            UseDevice("a");
            CSerializedGame saveA = Save(100, 10, 0);
            AddBuilding(saveA, 1, 11, 1, new SGridPos(20, 31)); // a small cargo pier on the last land row
            AddShip(saveA, 2, CEntityShip.EState.READY_FOR_DEPARTURE, 1, 1);
            StartHarbour(saveA);
            string a = _a = UserId;

            // Player B on a device of its own; then A and B are friends, and A starts again to fetch its friends.
            UseDevice("b");
            Server.NewUserGame = _saveB.ToJSON().ToString();
            Restart();
            Started<CTitleScreen>().OnGuiButtonReleased(null, "BtnPlayAnon");
            HarbourUp();
            string b = UserId;
            Server.SetFriendState(a, b, (int)Friend.EState.FRIEND);
            UseDevice("a");
            Restart();
            HarbourUp();

            // A: the ship's start button opens the world map; B picked from its friends, travel.
            CEntityShip sent = (CEntityShip)CEntityManager.Instance.GetEntityByUID(2);
            EngineLoop.RunFrames(2);
            PressOverhead(sent, "shipStart");
            CGuiWorldMap map = Started<CGuiWorldMap>();
            CGuiWorldMapFriendsElement friend = map.FindElement("FriendsList").GetComponentsInChildren<CGuiWorldMapFriendsElement>().Single();
            Assert.Equal(b, friend.Friend.Id);
            Tap(friend.GetComponentInChildren<CGuiButton>());
            Press(map, "BtnTravel");
            Assert.Equal(b, sent.receiverPortalId);
            Assert.True(EngineLoop.RunUntil(() => sent.state == CEntityShip.EState.OFFSHORE, 3000));
            // The trip's SENDING message goes out with A's next update.
            Assert.True(EngineLoop.RunUntil(() => SentTo(b) != null, 3000));

            // B: its keep-alive brings A's ship in as a visitor on the radar.
            UseDevice("b");
            Restart();
            HarbourUp();
            CEntityShip visitor = null;
            Assert.True(EngineLoop.RunUntil(() => (visitor = CEntityManager.Instance.FindTransferedShip(a, 2)) != null, 1500));
            Assert.Equal(CEntityShip.EState.READY_TO_ENTER_HARBOR, visitor.state);
            Assert.True(visitor.GetProducer<CTimeLimitedVisitProducer>().IsRunning);
            return visitor;
        }

        /// <summary>
        /// The ship transfer message for _receiver that an update sent to the server held, or null.
        /// </summary>
        private JSONNode SentTo(string _receiver)
        {
            return Server.Calls.Where(c => c.Form != null && c.Form.ContainsKey("msg")).Select(c => JSON.Parse(c.Form["msg"])).Where(m => m["t"].Value == "upd" && m["d"]["t"] != null)
                .SelectMany(m => Enumerable.Range(0, m["d"]["t"].Count).Select(i => m["d"]["t"][i])).FirstOrDefault(t => t["rp"].Value == _receiver);
        }

        [Fact]
        public void AShipSentToAFriendVisitsTheFriendsHarbourAndComesBackRejected()
        {
            string a;
            CEntityShip visitor = SendShipToFriend(Save(100, 10, 0), out a);

            // B rejects it from the ship menu: the entry's reject button, yes.
            Tap(CUnityUtils.FindScript<CGuiButton>(ShipMenuEntry(visitor).gameObject, "BtnRejectShip"));
            Press(Started<CYesNoDialog>(), "GuiButton_Yes");
            Assert.Null(CEntityManager.Instance.FindTransferedShip(a, 2));
            Assert.True(EngineLoop.RunUntil(() => SentTo(a) != null, 3000));
            Assert.Equal((int)CSerializedShipTransferMessage.ETransferShipState.REJECTED, SentTo(a)["s"].AsInt);

            // A: its keep-alive brings the RETURNING message, and the trip comes home with rejected cargo.
            UseDevice("a");
            Restart();
            HarbourUp();
            CEntityShip sent = (CEntityShip)CEntityManager.Instance.GetEntityByUID(2);
            COffshoreProducer trip = sent.GetProducer<COffshoreProducer>();
            Assert.True(EngineLoop.RunUntil(() => trip.destination == CRTypes.EWorldLocation.OTHER_PLAYER_REJECTED, 1500));
            trip.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => sent.IsReadyToEnterHarbor());
            Assert.Equal(CRTypes.EWorldLocation.OTHER_PLAYER_REJECTED, sent.cargo);
        }

        [Fact]
        public void AVisitingShipCalledInAndSentOnReturnsClearedToItsOwner()
        {
            string a;
            CSerializedGame saveB = Save(100, 10, 0);
            AddBuilding(saveB, 1, 11, 1, new SGridPos(20, 31)); // a small cargo pier
            CEntityShip visitor = SendShipToFriend(saveB, out a);

            // B calls it in from the ship menu; it docks with no cargo to unload, is loaded (yes to the load's costs), and its start button sends it home.
            Tap(ShipMenuEntry(visitor).button);
            Assert.True(EngineLoop.RunUntil(() => visitor.state == CEntityShip.EState.READY_FOR_LOADING, 3000));
            EngineLoop.RunFrames(2);
            PressOverhead(visitor, "shipLoading");
            Press(Started<CResourcesYesNoDialog>(), "GuiButton_Yes");
            visitor.GetProducer<CShipLoader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => visitor.state == CEntityShip.EState.READY_FOR_DEPARTURE);
            EngineLoop.RunFrames(2);
            PressOverhead(visitor, "shipStart");
            Assert.True(EngineLoop.RunUntil(() => SentTo(a) != null, 3000));
            Assert.Equal((int)CSerializedShipTransferMessage.ETransferShipState.CLEARED, SentTo(a)["s"].AsInt);

            // A: its keep-alive brings the RETURNING CLEARED message, for which the code holds nothing: the trip runs on.
            UseDevice("a");
            Restart();
            HarbourUp();
            int calls = Server.Calls.Count;
            Assert.True(EngineLoop.RunUntil(() => Server.Calls.Skip(calls).Any(c => c.Form != null && c.Form.ContainsKey("msg") && c.Form["msg"].Contains("\"t\":\"kpa\"")), 1500));
            EngineLoop.RunFrames(30);
            Assert.Equal(CRTypes.EWorldLocation.OTHER_PLAYER, ((CEntityShip)CEntityManager.Instance.GetEntityByUID(2)).GetProducer<COffshoreProducer>().destination);
        }
    }
}
