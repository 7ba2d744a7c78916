using System;
using System.Collections.Generic;
using System.Reflection;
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
                .SetValue(_gui, friends.AddComponent<MelveLio.CGuiFriendsList>());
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
                EngineLoop.RunFrame();
                foreach (CLogic logic in CLogicManager.Instance.LogicList) logic.m_bScreenInit = true;
                CLogicManager.Instance.RemoveAllLogics();
                EngineLoop.RunFrame();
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
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();
            CDralaviaMasterManager.Instance.AddManager<CKPIManager>("KPIManager");
            CPlayerManager.Instance.OnDeSerialize(((CSignInResponse)SignIn()).data.game.player);
            CPlayerManager player = CPlayerManager.Instance;
            player.AdjustResourceAmount(CRTypes.EResourceType.RC, 3 - player.RC, false, null);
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
            Assert.Equal(new[] { (int)CRTypes.EResourceType.VC, (int)CRTypes.EResourceType.RC }, QueuedTradeKPIs());
        }

        /// <summary>
        /// Resource types of the trade KPIs waiting for the game service's next update (the game
        /// is not playing, so nothing is sent).
        /// </summary>
        private static int[] QueuedTradeKPIs()
        {
            object queue = typeof(CGameServiceManager).GetField("m_KPIQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CGameServiceManager.Instance);
            JSONNode kpis = (JSONNode)queue.GetType().GetMethod("BeginSyncTransaction").Invoke(queue, null);
            List<int> types = new List<int>();
            for (int i = 0; i < kpis.Count; i++)
            {
                if (kpis[i]["d"]["r"].AsInt == (int)KPI.EKPIReason.REASON_TRADE_RC_To_VC) types.Add(kpis[i]["d"]["t"].AsInt);
            }
            return types.ToArray();
        }

        [Fact]
        public void BoughtItemsDialogSendsThePlayerToTheInventoryObjectsTab()
        {
            StartManagers();
            InventoryMenuParams.SelectedTab = "Collection";
            CBoughtItemsDialog dialog = CLogicManager.Instance.AddLogicExclusive<CBoughtItemsDialog>(new CBoughtItemsDialogParams());
            EngineLoop.RunFrames(2);

            dialog.OnGuiButtonReleased(null, "btnOpenInventory");
            Opened<InventoryMenu>();
            Assert.Null(CLogicManager.Instance.GetLogic<CBoughtItemsDialog>());
            Assert.Equal("Objects", InventoryMenuParams.SelectedTab);
        }
    }
}
