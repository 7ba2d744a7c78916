/*
 * Plays the harbour's main menu the way a player would. The constructor adds extra elements to
 * each screen's scene in MoreScenes. Each test then starts a harbour from a save, presses named
 * buttons with Press and takes the logic each press opened with Started. It checks the player's
 * resources, audio mutes, the harbour name and what Server received. Server state arrives later
 * than local state, so those checks wait with RunUntil.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The main menu's jobs (MainGUI's own buttons), entered from the program's start (HarbourTestBase):
    /// the screens its buttons open, the RC-for-VC trade, the sound settings and the harbour's rename.
    /// </summary>
    public class MainMenuJobsTests : HarbourTestBase
    {
        public MainMenuJobsTests()
        {
            // Each spec is the element name, a colon and the component type, optionally followed
            // by |field=value settings; these add the buttons the tests press.
            MoreScenes["MainGUI"] = new[] { "BtnMaps:CGuiButton", "addVC:CGuiButton", "BtnProfile:CGuiButton" };
            MoreScenes["MapSelect"] = new[] { "BtnClose:CGuiButton" };
            MoreScenes["ShopMenu"] = new[] { "BtnClose:CGuiButton" };
            // Reuses the inventory element list from HarbourBuildingTests and adds the close
            // button pressed below.
            MoreScenes["Inventory_02"] = HarbourBuildingTests.Inventory.Concat(new[] { "BtnClose:CGuiButton" }).ToArray();
            MoreScenes["TradeRCToVCDialog"] = new[] { "dialogBG:CGuiElement", "TB_RC:CGuiTextBox", "TB_VC:CGuiTextBox", "BtnPlus:CGuiButton", "BtnMinus:CGuiButton", "BtnYes:CGuiButton" };
            // Two resource lists plus the dialog's text and buttons; the OK button is pressed by
            // its element name GuiButton_Ok, while its event identifier is BtnOk.
            MoreScenes["MissingResourcesDialog"] = HarbourBuildingTests.ResourceList("ResListMissing").Concat(HarbourBuildingTests.ResourceList("ResListMissing_02")).Concat(new[] {
                "dialogBG:CGuiElement", "TB_smallDialogTitel:CGuiTextBox", "TB_Info:CGuiTextBox", "GuiButton_Link:CGuiButton|m_EventIdentifier=BtnLink", "TB_Link:CGuiTextBox",
                "GuiButton_Ok:CGuiButton|m_EventIdentifier=BtnOk" }).ToArray();
            // The shop list shows three entries per row and per page; the bought-items test
            // expects one TB_LevelUpEntityInfo box in it for its single garage entry.
            MoreScenes["BoughtItemsDialog"] = new[] { "GuiNull:CGuiElement", "ShopList:CRShopList|m_iNumElementsHorizontal=3|m_NumElementsPerPage=3", "btnOpenInventory:CGuiButton" };
            MoreScenes["ProfileMenu"] = AccountJobsTests.ProfileMenu.Concat(new[] { "changeName:CGuiButton" }).ToArray();
            MoreScenes["InputDialog"] = new[] { "dialogBG:CGuiElement", "TB_Title:CGuiTextBox", "TB_Input:CGuiTextBox", "TB_Head:CGuiTextBox", "TB_Desc:CGuiTextBox",
                "GuiButton_ChangeName:CGuiButton|m_EventIdentifier=BtnYes", "GuiButton_ChangeName/TB:CGuiTextBox" };
        }

        [Fact]
        public void MainMenuButtonsOpenTheScreensTheyName()
        {
            // The trade test shows that this save starts the player at 100 VC.
            StartHarbour(Save(100, 10, 0));
            CMainGUI gui = CMainGUI.currentInstance;

            // Each screen opened and closed by its own BtnClose; the inventory opens on its collections tab.
            Press(gui, "BtnBuild");
            Press(Started<CGuiShopMenu>(), "BtnClose");
            Press(gui, "BtnMaps");
            Press(Started<CMapSelectLogic>(), "BtnClose");
            Press(gui, "GuiButton_Inventory");
            Press(Started<InventoryMenu>(), "BtnClose");
            // Checked after the close: the tab chosen on opening stays in InventoryMenuParams.
            Assert.Equal("Collection", InventoryMenuParams.SelectedTab);
            Press(gui, "addVC");
            Assert.Equal("TradeRCToVC", Started<CTradeRCToVCDialog>().Identifier);
        }

        [Fact]
        public void TradingRCForVCPaysAtTheGlobalRateRecordsTheKPIAndRefusesTooLittleRC()
        {
            CSerializedGame save = Save(100, 10, 0);
            save.player.rc = 3;
            StartHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;

            // MainGUI addVC; 4 RC asked for: refused, the dialog stays, the lacking resources dialog queued behind it.
            Press(CMainGUI.currentInstance, "addVC");
            CTradeRCToVCDialog dialog = Started<CTradeRCToVCDialog>();
            // Three presses bring the RC asked for to 4, so the dialog starts at 1; that is one
            // more than the player's 3.
            for (int i = 0; i < 3; i++) Press(dialog, "BtnPlus");
            Press(dialog, "BtnYes");
            Assert.True(CLogicQueueManager.Instance.IsLogicQueuedOrActive<CMissingResourcesDialog>());
            Assert.Same(dialog, CLogicManager.Instance.GetLogic<CTradeRCToVCDialog>());
            // The refused trade paid nothing: RC 3, VC 100.
            Assert.Equal(new[] { 3, 100 }, new[] { player.RC, player.VC });

            // One minus brings the amount back to 3 RC, which the player has.
            Press(dialog, "BtnMinus");
            Press(dialog, "BtnYes");
            // 3 RC at 100 VC each adds 300 VC, so 100 + 300 = 400.
            Assert.Equal(new[] { 0, 400 }, new[] { player.RC, player.VC }); // Globals.xml RCExchangeRates/vc = 100
            // The dialog queued by the refused trade only runs now; closing it with OK frees the
            // run.
            Press(Started<CMissingResourcesDialog>(), "GuiButton_Ok");
            // Both KPIs, one for VC and one for RC, reach the server later, so wait for two
            // entries.
            RunUntil(() => TradeKpis().Length == 2);
            // Its resource KPIs: type, difference, old value.
            Assert.Equal(new[] { (int)CRTypes.EResourceType.VC + " 300 100", (int)CRTypes.EResourceType.RC + " -3 3" }, TradeKpis().Select(k => k["t"].Value + " " + k["d"].Value + " " + k["o"].Value).ToArray());
        }

        /// <summary>
        /// The RESOURCE KPIs with the trade reason the server stand-in received for this user, their data.
        /// </summary>
        private JSONNode[] TradeKpis()
        {
            // Each recorded line holds the user id, a space, then JSON. Other users' lines are
            // dropped. Only RESOURCE KPIs whose data reason is the RC-to-VC trade are kept, and
            // their d objects are returned.
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1)))
                .Where(k => k["t"].AsInt == (int)KPI.EKPIType.RESOURCE && k["d"]["r"].AsInt == (int)KPI.EKPIReason.REASON_TRADE_RC_To_VC).Select(k => k["d"]).ToArray();
        }

        [Fact]
        public void MutingAndRenamingReachTheAudioAndTheHarbourAndAreSynced()
        {
            StartHarbour(Save(100, 10, 0));
            CMainGUI gui = CMainGUI.currentInstance;
            CAudioManager audio = CAudioManager.Instance;
            Assert.False(audio.GetCategoryMute(AudioCategory.eFx));

            // MainGUI's SFXBtn, SndBtn and AmbientBtn.
            Press(gui, "SFXButton");
            Press(gui, "SndButton");
            Press(gui, "AmbientButton");
            // A single press of each button turns its category from unmuted to muted.
            Assert.True(audio.GetCategoryMute(AudioCategory.eFx) && audio.GetCategoryMute(AudioCategory.eMusic) && audio.GetCategoryMute(AudioCategory.eAmbient));
            // Each button's Selected state follows its category's mute.
            Assert.True(gui.sfxButton.Selected && gui.musicButton.Selected && gui.ambientButton.Selected);

            // MainGUI BtnProfile, the profile menu's changeName, the new name typed, OK.
            Press(gui, "BtnProfile");
            Press(Started<CProfileMenu>(), "changeName");
            CInputDialog dialog = Started<CInputDialog>();
            // Type fills the input dialog's text box before OK is pressed.
            Type("Seaport");
            Press(dialog, "GuiButton_ChangeName");
            Assert.Equal("Seaport", CHarborManager.Instance.HarborName);
            // The saved game on the server holds the new name under h.na only after a later sync.
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["h"]["na"].Value == "Seaport");
            JSONNode prefs = JSON.Parse(Server.GetGame(UserId))["x"];
            // The same synced game holds the s, m and a flags under x, all set by the three
            // presses.
            Assert.True(prefs["s"].AsBool && prefs["m"].AsBool && prefs["a"].AsBool);
        }

        [Fact]
        public void BoughtItemsDialogSendsThePlayerToTheInventoryObjectsTab()
        {
            // A lighthouse bought into the garage since the last login, the tutorial done.
            CSerializedGame save = Save(100, 10, 0);
            CSerializedGarageEntity bought = new CSerializedGarageEntity();
            bought.uid = 1;
            // Stamped with the current time, so the entry counts as bought since the last login.
            bought.timestamp = SRDateTime.Now().Seconds;
            // The entity data is built from id 50, and its id is then set to 50 explicitly.
            bought.entityData = CSerializedEntity.CreateInstanceFromId(50);
            bought.entityData.id = 50;
            save.garage.Add(bought);
            AddDoneQuest(save, "Tutorial_01");
            AddDoneQuest(save, "Tutorial_02"); // Globals.xml LastTutorialQuest
            StartHarbour(save);

            CBoughtItemsDialog dialog = Started<CBoughtItemsDialog>();
            Assert.Single(dialog.FindElement("ShopList").GetComponentsInChildren<CGuiTextBox>(), t => t.name == "TB_LevelUpEntityInfo");
            Press(dialog, "btnOpenInventory");
            Started<InventoryMenu>();
            // Opening the inventory ends the dialog, and the inventory opens on Objects rather
            // than Collection.
            Assert.Null(CLogicManager.Instance.GetLogic<CBoughtItemsDialog>());
            Assert.Equal("Objects", InventoryMenuParams.SelectedTab);
        }
    }
}
