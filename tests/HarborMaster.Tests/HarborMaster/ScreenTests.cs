using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The screens the menus open (issue 9). Engine scenes are not written, so a screen's own
    /// elements are missing; the tests follow the logics the buttons add and their rules.
    /// </summary>
    public class ScreenTests : GameServiceTestBase
    {
        /// <summary>
        /// The parts of the MainGUI scene the buttons' handler touches: the inventory button with
        /// its "active" mark, and the friends list that gets the events no button claims (its
        /// OnStart would find it).
        /// </summary>
        private static CGuiButton MainMenuInventoryButton(CMainGUI _gui)
        {
            GameObject screen = new GameObject("MainGUI");
            UnityEngine.Object.DontDestroyOnLoad(screen);
            _gui.GuiScreens.Add(screen.AddComponent<CGuiScreen>());
            GameObject button = new GameObject("GuiButton_Inventory");
            button.transform.parent = screen.transform;
            GameObject mark = new GameObject("BullsEye_active");
            mark.transform.parent = button.transform;
            mark.AddComponent<CGuiImage>();
            GameObject friends = new GameObject("FriendsList");
            friends.transform.parent = screen.transform;
            typeof(CMainGUI).GetField("m_FriendsList", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(_gui, friends.AddComponent<global::MelveLio.CGuiFriendsList>());
            return button.AddComponent<CGuiButton>();
        }

        /// <summary>
        /// The logic once it runs, marked as its scene's screen would mark it on attaching.
        /// </summary>
        internal static T Opened<T>() where T : CLogic
        {
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<T>() != null, 30));
            T logic = CLogicManager.Instance.GetLogic<T>();
            logic.m_bScreenInit = true;
            return logic;
        }

        /// <summary>
        /// Closes the screens while the managers their OnEnd uses still run; a logic still waiting
        /// for its screen would hold back the removal.
        /// </summary>
        internal static void CloseScreens()
        {
            if (CLogicManager.Instance != null)
            {
                CLogicQueueManager.Instance.ClearQueue();
                CLogicManager.Instance.RemoveAllLogics();
                for (int i = 0; i < 5 && CLogicManager.Instance.NumLogics > 0; i++)
                {
                    foreach (CLogic logic in CLogicManager.Instance.LogicList) logic.m_bScreenInit = true;
                    EngineLoop.RunFrame();
                }
            }
        }

        public override void Dispose()
        {
            CloseScreens();
            base.Dispose();
        }

        [Fact]
        public void MainMenuButtonsOpenTheScreensTheyName()
        {
            StartManagers();
            CMainGUI gui = new CMainGUI();
            CGuiButton button = MainMenuInventoryButton(gui);

            gui.OnGuiButtonReleased(button, "BtnBuild");
            Opened<CGuiShopMenu>();
            gui.OnGuiButtonReleased(button, "BtnMaps");
            Opened<CMapSelectLogic>();
            InventoryMenuParams.SelectedTab = "Objects";
            gui.OnGuiButtonReleased(button, "BtnInventory");
            Opened<InventoryMenu>();
            Assert.Equal("Collection", InventoryMenuParams.SelectedTab);
            gui.OnGuiButtonReleased(button, "addVC");
            Assert.Equal("TradeRCToVC", Opened<CTradeRCToVCDialog>().Identifier);
        }

        [Fact]
        public void TradingRCForVCPaysAtTheGlobalRateRecordsTheKPIAndRefusesTooLittleRC()
        {
            GameServer server = GameServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
            try
            {
                StartManagers();
                CDralaviaMasterManager.Instance.AddManager<CKPIManager>("KPIManager");
                CSerializedPlayer saved = new CSerializedPlayer();
                saved.rc = 3;
                server.SetGame(PaymentTests.RequestUserInfo("device-trade"), "{\"d\":" + saved.ToJSON().ToString() + "}");
                CPlayerManager.Instance.OnDeSerialize(((CSignInResponse)SignIn()).data.game.player);
                StartPlaying();
                CPlayerManager player = CPlayerManager.Instance;
                int vc = player.VC;

                new CMainGUI().ShowTradeRCToVCDialog();
                CTradeRCToVCDialog dialog = Opened<CTradeRCToVCDialog>();
                for (int i = 0; i < 3; i++) dialog.OnGuiButtonReleased(null, "BtnPlus");
                dialog.OnGuiButtonReleased(null, "BtnYes");
                EngineLoop.RunFrames(2);
                Assert.Same(dialog, CLogicManager.Instance.GetLogic<CTradeRCToVCDialog>());
                Assert.Equal(3, player.RC);
                Assert.Equal(vc, player.VC);

                dialog.OnGuiButtonReleased(null, "BtnMinus");
                dialog.OnGuiButtonReleased(null, "BtnYes");
                Assert.Equal(0, player.RC);
                Assert.Equal(vc + 300, player.VC); // Globals.xml RCExchangeRates/vc = 100
                Assert.True(EngineLoop.RunUntil(() => TradeKPIs(server) == 2, 3000));
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", null);
                server.Stop();
            }
        }

        /// <summary>
        /// Resource KPIs with the trade reason the game server received.
        /// </summary>
        private static int TradeKPIs(GameServer _server)
        {
            return _server.Kpis.Count(k => JSON.Parse(k.Substring(k.IndexOf(' ') + 1))["d"]["r"].AsInt == (int)KPI.EKPIReason.REASON_TRADE_RC_To_VC);
        }

        [Fact]
        public void BoughtItemsDialogSendsThePlayerToTheInventoryObjectsTab()
        {
            StartManagers();
            InventoryMenuParams.SelectedTab = "Collection";
            CLogicManager.Instance.AddLogicExclusive<CBoughtItemsDialog>(new CBoughtItemsDialogParams());
            CBoughtItemsDialog dialog = Opened<CBoughtItemsDialog>();

            dialog.OnGuiButtonReleased(null, "btnOpenInventory");
            Opened<InventoryMenu>();
            Assert.Null(CLogicManager.Instance.GetLogic<CBoughtItemsDialog>());
            Assert.Equal("Objects", InventoryMenuParams.SelectedTab);
        }
    }
}
