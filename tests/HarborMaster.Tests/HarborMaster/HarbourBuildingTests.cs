using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The jobs on placed buildings, from the program's start (HarbourTestBase): the harbour master's
    /// upgrade, the garage, the daily login bonus, the last tutorial quest.
    /// </summary>
    public class HarbourBuildingTests : HarbourTestBase
    {
        /// <summary>
        /// The inventory: the collections tab and the objects tab with the garage list and its row template.
        /// </summary>
        internal static readonly string[] Inventory = { "RootClaimIcons:CGuiElement", "TB_Empty:CGuiTextBox", "BtnTabCollection:CGuiButton", "BtnTabObjects:CGuiButton",
            "TabCollection:CGuiShopTab+CGuiElement|ShopList=TabCollection/CollectionList|RootElement=TabCollection|CategoryName=Collection|CategoryButton=BtnTabCollection",
            "TabCollection/CollectionList:CGuiList|m_iNumElementsHorizontal=1|m_NumElementsPerPage=3",
            "TabObjects:CGuiShopTab+CGuiElement|ShopList=TabObjects/ObjList|RootElement=TabObjects|CategoryName=Objects|CategoryButton=BtnTabObjects",
            "TabObjects/ObjList:CGuiList|m_iNumElementsHorizontal=3|m_NumElementsPerPage=6", "InventoryObjectsTemplate:CGuiElement", "InventoryObjectsTemplate/BtnGarage:CGuiButton",
            "InventoryObjectsTemplate/ButtonInfo:CGuiButton|m_EventIdentifier=BtnInfo", "InventoryObjectsTemplate/Tx_Object_Name:CGuiTextBox", "InventoryObjectsTemplate/Img_Object:CGuiImage" };

        /// <summary>
        /// The quest window: its task row, reward list and finish button.
        /// </summary>
        internal static readonly string[] QuestWindow = { "HarborShopBG:CGuiImageSliced", "background:CGuiImage", "TB_HarborShopTitel:CGuiTextBox", "TB_MainQuestText:CGuiTextBox",
            "Task_00:CGuiElement", "Task_00/TB_QuestText:CGuiTextBox", "Task_00/TaskCompletedArrow:CGuiElement", "Task_00/IconBuildings:CGuiImage", "Task_00/IconResources:CGuiImage",
            "QuestSucceedBtn:CGuiButton|m_EventIdentifier=Btn_FinishQuest", "QuestGiver:CGuiImage", "RewardList:CRShopList|m_iNumElementsHorizontal=3|m_NumElementsPerPage=3",
            "ClaimIconsRoot:CGuiElement" };

        public HarbourBuildingTests()
        {
            MoreScenes["MainGUI"] = new[] { "ActionElements/BtnChange:CGuiButton" };
            // The daily bonus dialog and the quest window.
            MoreScenes["DailyBonusDialog"] = ResourceList("ResListMissing").Concat(new[] { "HarborShopBG:CGuiImageSliced", "TB_HarborShopTitel:CGuiTextBox", "TB_MainQuestText:CGuiTextBox",
                "QuestSucceedBtn:CGuiButton|m_EventIdentifier=Btn_FinishQuest" }).ToArray();
            MoreScenes["HarborQuests"] = QuestWindow;
            MoreScenes["Inventory_02"] = Inventory;
            // The harbour master's info menu: its panels, the upgrade panel's cost list and button
            // (a GUI camera on the screen takes the pointer).
            MoreScenes["BuildingInfoMenu"] = new[] { "BuildingInfo_BG:CGuiImageSliced", "ContentBg:CGuiImageSliced", "BtnCloseBg:CGuiButton|m_EventIdentifier=BtnBGClose", "SafeKlicks:CGuiElement",
                "GeneralRoot:CBuildingInfoComponentGeneral", "GeneralRoot/TB_Titel:CGuiTextBox", "GeneralRoot/ObjectInfoTxt:CGuiTextBox", "GeneralRoot/CurLvlTxt:CGuiTextBox",
                "GeneralRoot/MaxLvlTxt:CGuiTextBox", "GeneralRoot/ObjectImage:CGuiImage",
                "UpgradeRoot:CBuildingInfoComponentUpgrade", "UpgradeRoot/BtnUpgrade:CGuiButton|m_Priority=1", "UpgradeRoot/EfficiencyTxt:CGuiTextBox", "UpgradeRoot/Locked:CGuiElement",
                "UpgradeRoot/UpgradeBg:CGuiImageSliced", "UpgradeRoot/TB_Locked:CGuiTextBox", "UpgradeRoot/PurposeIconImage:CGuiImage",
                "HarborMasterRoot:CBuildingInfoComponentHarborMaster", "HarborMasterRoot/TB_COAL:CGuiTextBox", "HarborMasterRoot/Fillbar_COAL:CGuiImage", "HarborMasterRoot/TB_ORE:CGuiTextBox",
                "HarborMasterRoot/Fillbar_ORE:CGuiImage", "HarborMasterRoot/TB_OIL:CGuiTextBox", "HarborMasterRoot/Fillbar_OIL:CGuiImage", "HarborMasterRoot/TB_WOOD:CGuiTextBox",
                "HarborMasterRoot/Fillbar_WOOD:CGuiImage", "HarborMasterRoot/TB_TOURIST:CGuiTextBox", "HarborMasterRoot/TB_TOURIST_max:CGuiTextBox", "HarborMasterRoot/TB_INDUSTRY:CGuiTextBox",
                "HarborMasterRoot/TB_INDUSTRY_max:CGuiTextBox", "HarborMasterRoot/TB_MaxEnergy:CGuiTextBox", "HarborMasterRoot/TB_MaxEnergy_max:CGuiTextBox",
                "HarborMasterRoot/TB_SHIPSPEED:CGuiTextBox", "HarborMasterRoot/TB_SHIPSPEED_max:CGuiTextBox",
                "ProductionRoot:CBuildingInfoComponentProduction", "DryDockRoot:CBuildingInfoComponentDryDock", "InfoStorageRoot:CBuildingInfoComponentStorage",
                "InfoPierRoot:CBuildingInfoComponentPier", "InfoDecoRoot:CBuildingInfoComponentDecoration", "InfoWreckingWharfRoot:CBuildingInfoComponentWrecking",
                "InfoRepairRoot:CBuildingInfoComponentRepair", "InfoEnergyRoot:CBuildingInfoComponentEnergy", "InfoNavigationRoot:CBuildingInfoComponentNavigation",
                "InfoProductionRoot:CBuildingInfoComponentInfoProduction", "CollectorRoot:CBuildingInfoComponentCollector" }.Concat(ResourceList("UpgradeRoot/ResCostsTemplate")).ToArray();
        }

        /// <summary>
        /// A resource list at _path: its root and its icon template (image, text, RC button).
        /// </summary>
        internal static string[] ResourceList(string _path)
        {
            return new[] { _path + ":CGuiResourceList|m_iconTemplate=" + _path + "/Icon|m_resourceListRoot=" + _path + "/Root", _path + "/Root:CGuiElement",
                _path + "/Icon:CGuiResourceIcon+CGuiElement|ResourceImage=" + _path + "/Icon/Image|RCButton=" + _path + "/Icon/RCButton|ResourceTextBox=" + _path + "/Icon/TB",
                _path + "/Icon/Image:CGuiImage", _path + "/Icon/TB:CGuiTextBox", _path + "/Icon/RCButton:CGuiButton", _path + "/Icon/RCButton/TB_RCBuy:CGuiTextBox" };
        }

        [Fact]
        public void APremiumBuildingGoesIntoTheGarageAndComesOutAgain()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 50, 1, new SGridPos(20, 20)); // Buildings.xml: the premium Lighthouse, away from the screen centre where the MainGUI elements sit
            AddDoneQuest(save, "Tutorial_01");
            AddDoneQuest(save, "Tutorial_02"); // Globals.xml LastTutorialQuest
            StartHarbour(save);
            CEntityManager entities = CEntityManager.Instance;
            CEntity lighthouse = entities.GetEntityByUID(1);

            // Edit mode, the lighthouse tapped, the BuildingHUD's BtnInventory.
            Press(CMainGUI.currentInstance, "BtnChange");
            Tap(lighthouse.GridPosition);
            Press(CLogicManager.Instance.GetLogic<CBuildingHUD>(), "ButtonInventory");
            CDialog stored = Started<CDialog>();
            Assert.Equal("garagingSuccess", stored.Identifier);
            Press(stored, "GuiButton_Ok");
            Assert.Null(entities.GetEntityByUIDOrNull(1));
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["g"].Count == 1);
            Assert.Equal(50, JSON.Parse(Server.GetGame(UserId))["g"][0]["e"]["i"].AsInt);

            // MainGUI BtnInventory, the objects tab, the lighthouse's BtnGarage: it spawns at the
            // screen's centre, and the construction HUD's BtnConstruct places it there.
            Press(CMainGUI.currentInstance, "GuiButton_Inventory");
            CLogicGui inventory = null;
            Assert.True(EngineLoop.RunUntil(() => (inventory = CLogicManager.Instance.LogicList.OfType<CLogicGui>().FirstOrDefault(l => l.GetType().Name == "InventoryMenu" && l.m_bStarted)) != null, 30));
            Press(inventory, "BtnTabObjects");
            CGarageButton item = inventory.FindElement("ObjList").GetComponentsInChildren<CGarageButton>().Single();
            inventory.OnGuiButtonReleased(CUnityUtils.FindScript<CGuiButton>(item.gameObject, "BtnGarage"), "BtnGarage");
            CEntityStationary placed = (CEntityStationary)entities.SpawnedEntity;
            Assert.Equal(50, placed.EntityId);
            SGridPos centre;
            CTerrain.TileMap.GetTileAtScreenPosition(CCamera2DSmooth.Instance.camera, new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), out centre.x, out centre.y);
            Assert.Equal(centre, placed.GridPosition);
            EngineLoop.RunFrames(2);
            Press(CLogicManager.Instance.GetLogic<CBuildingConstructionHUD>(), "ButtonConstruct");
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["g"].Count == 0);
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["b"].Count == 2);
            JSONNode back = JSON.Parse(Server.GetGame(UserId))["b"][1];
            Assert.Equal(new[] { 50, 1, centre.x, centre.y }, new[] { back["i"].AsInt, back["s"].AsInt, back["x"].AsInt, back["y"].AsInt });
            Assert.Same(placed, entities.GetEntityByUID(back["u"].AsInt));
            Assert.Equal(new[] { (int)KPI.EKPIType.GARAGE_ENTRY_ADDED, (int)KPI.EKPIType.GARAGE_ENTRY_CLAIMED, (int)KPI.EKPIType.ENTITY_ADDED_FROM_GARAGE, (int)KPI.EKPIType.ENTITY_PUT_INTO_GARAGE },
                KpiTypes().Where(t => t >= (int)KPI.EKPIType.GARAGE_ENTRY_ADDED && t <= (int)KPI.EKPIType.ENTITY_PUT_INTO_GARAGE).OrderBy(t => t).ToArray());
        }

        /// <summary>
        /// A harbour past the tutorial with a cargo pier on the last land row: it has a daily login bonus.
        /// </summary>
        private static CSerializedGame PierSave()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 11, 1, new SGridPos(20, 31));
            AddDoneQuest(save, "Tutorial_01");
            AddDoneQuest(save, "Tutorial_02");
            return save;
        }

        private static CQuest BonusQuest()
        {
            return CQuestManager.Instance.GetActiveQuest(CQuestManager.Instance.GetQuestId(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME));
        }

        /// <summary>
        /// The VC of the dialog that tells of the bonus paid.
        /// </summary>
        private static string PaidVC()
        {
            return Started<CDailyLoginBonusDialog>().FindElement("ResListMissing").GetComponentsInChildren<CGuiResourceIcon>().Single(i => i.name == "icon_VC").ResourceTextBox.Text;
        }

        [Fact]
        public void TheFirstDailyLoginBonusPaysLevel0AndIsNotOfferedAgainTheSameDay()
        {
            StartHarbour(PierSave()); // the server's first sign-in: dlb_level -1, never claimed

            // CGameLogic's first bonus: the quest, and the dialog telling of it.
            CQuest quest = BonusQuest();
            Assert.NotNull(quest);
            CDailyLoginBonusDialog dialog = Started<CDailyLoginBonusDialog>();
            Press(dialog, "QuestSucceedBtn");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CDailyLoginBonusDialog>() == null, 30));

            // Collected: daily_login_bonus.xml level 0 (the level after -1), 50 VC.
            CollectQuest(quest);
            Assert.Equal(150, CPlayerManager.Instance.VC);
            Assert.Equal("50", PaidVC());
            RunUntil(() => KpiTypes().Contains((int)KPI.EKPIType.QUEST_COMPLETED) && JSON.Parse(Server.GetGame(UserId))["d"]["vc"].AsInt == 150);

            // A second start the same day: the server holds the claim, no bonus.
            Restart();
            HarbourUp();
            EngineLoop.RunFrames(30);
            Assert.Null(BonusQuest());
            Assert.False(CLogicQueueManager.Instance.IsLogicQueuedOrActive<CDailyLoginBonusDialog>());
        }

        [Fact]
        public void AClaimTheDayBeforeBringsTheNextLevelsBonus()
        {
            Server.NewUserBonusClaim = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 24 * 60 * 60;
            Server.NewUserBonusLevel = 0;
            StartHarbour(PierSave());
            CollectQuest(BonusQuest());
            Assert.Equal(200, CPlayerManager.Instance.VC); // level 1: 100 VC
            Assert.Equal("100", PaidVC());
        }

        [Fact]
        public void TheLastTutorialQuestEndsWithTheTutorialDoneEventToTheTracking()
        {
            CSerializedGame save = Save(200, 10, 0); // Tutorial_02 (Globals.xml LastTutorialQuest) asks for 200 coins
            AddDoneQuest(save, "Tutorial_01");
            StartHarbour(save);
            MobileAppTrackingPluginWrapper tracking = Object.FindObjectOfType<MobileAppTrackingPluginWrapper>();

            // Its quest button in the MainGUI's quest list, then the quest window's finish button.
            CQuest quest = CQuestManager.Instance.GetActiveQuest(CQuestManager.Instance.GetQuestId("Tutorial_02"));
            Assert.True(EngineLoop.RunUntil(() => quest.RewardCollectable, 30));
            CGuiButton questButton = CMainGUI.currentInstance.FindElement("QuestArea").GetComponentsInChildren<CGuiButton>().Single(b => b.UserData == quest);
            Click(questButton.GetCamera(), questButton.transform.position);
            Assert.DoesNotContain(tracking.Calls, c => (string)c[0] == "TutorialDone");
            Press(Started<CQuestLogic>(), "QuestSucceedBtn");
            Assert.True(EngineLoop.RunUntil(() => tracking.Calls.Any(c => (string)c[0] == "TutorialDone"), 30));
            Assert.True(CQuestManager.Instance.IsQuestCompleted(quest.uid));
        }

        [Fact]
        public void WithoutACargoPierThereIsNoDailyLoginBonus()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddDoneQuest(save, "Tutorial_01");
            AddDoneQuest(save, "Tutorial_02");
            StartHarbour(save);
            EngineLoop.RunFrames(30);
            Assert.Null(BonusQuest());
            Assert.False(CLogicQueueManager.Instance.IsLogicQueuedOrActive<CDailyLoginBonusDialog>());
        }

        [Fact]
        public void AHarbourAtGridLevel1IsScrolledWithinThatLevelsBorders()
        {
            // The Terrain scene's camera border markers (x/z plane): the top one and the bottom ones of grid levels 0 and 1.
            EngineLoop.LevelLoaded += _scene =>
            {
                if (_scene != "Terrain") return;
                new GameObject("BorderTop").transform.localPosition = new Vector3(5000f, 0f, 9000f);
                new GameObject("BorderBottom_00").transform.localPosition = new Vector3(4000f, 0f, 7000f);
                new GameObject("BorderBottom_01").transform.localPosition = new Vector3(3000f, 0f, 6000f);
            };
            CSerializedGame save = Save(100, 10, 0);
            save.harbor.gridLevel = 1;
            StartHarbour(save);
            Assert.Equal(new Vector2(4000f, 7500f), CCamera2DSmooth.Instance.ArenaPos);
            Assert.Equal(new Vector2(2000f, 3000f), CCamera2DSmooth.Instance.ArenaSize);
        }

        [Fact]
        public void TheHarbourMasterIsUpgradedOnceAndCannotBeRemoved()
        {
            StartHarbour(Save(800, 10, 300)); // level 2 of levels.xml
            CPlayerManager player = CPlayerManager.Instance;
            CEntityHarborMaster master = CEntityManager.Instance.HarborMasterOffice;

            // A tap on the harbour master opens its info menu; the upgrade panel's BtnUpgrade.
            Tap(master.GridPosition);
            CBuildingInfoMenu2 menu = Started<CBuildingInfoMenu2>();
            CGuiButton upgrade = menu.FindElement<CGuiButton>("BtnUpgrade");
            Click(upgrade.GetCamera(), upgrade.transform.position);
            Assert.Equal(300, player.VC); // Buildings.xml: stage 2 costs 500 VC
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CBuildingInfoMenu2>() == null, 30));

            // 600 s later: stage 2, the next grid level, and its decoration gone.
            GameObject decoration1 = GameObject.Find("DecorationBeforeLvl1"), decoration2 = GameObject.Find("DecorationBeforeLvl2");
            master.GetProducer<CRBuildingUpdgrader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => master.CurrentStage == 2);
            Assert.Equal(1, CHarborManager.Instance.GridLevel);
            Assert.False(decoration1.activeSelf);
            Assert.True(decoration2.activeSelf);
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["b"][0]["s"].AsInt == 2);
            CDialog levelUp = Started<CDialog>();
            Assert.Equal("GridLevelChanged", levelUp.Identifier);
            Press(levelUp, "GuiButton_Ok");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CDialog>() == null, 30));

            // No stage 3: the info menu comes without its upgrade panel.
            Tap(master.GridPosition);
            menu = Started<CBuildingInfoMenu2>();
            Assert.False(menu.FindElement("UpgradeRoot").Enabled);
            Press(menu, "BtnCloseBg");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CBuildingInfoMenu2>() == null, 30));

            // MainGUI BtnChange (edit mode), the master tapped, then the BuildingHUD's BtnRemove: refused.
            Press(CMainGUI.currentInstance, "BtnChange");
            Tap(master.GridPosition);
            Assert.Same(master, CEntityManager.Instance.SelectedEntity);
            Press(CLogicManager.Instance.GetLogic<CBuildingHUD>(), "ButtonRemove");
            CDialog refused = Started<CDialog>();
            Assert.Equal("cannotRemoveBuilding", refused.Identifier);
            Assert.Null(CLogicManager.Instance.GetLogic<CYesNoDialog>());
            EngineLoop.RunFrames(2);
            Assert.Same(master, CEntityManager.Instance.GetEntityByUIDOrNull(0));
        }
    }
}
