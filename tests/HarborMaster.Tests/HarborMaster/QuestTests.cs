/*
 * Tests quests from the program's start: the first tutorial quest, the generic quest for a
 * returning player, and an achievement. With 150 coins Tutorial_01 can be collected for 5 RC,
 * Tutorial_02 then starts in the same session, and the server's game record holds both quests with
 * only the first marked done. A save past both tutorials, last updated an hour ago, spawns
 * GenericQuest_01. On the achievements screen, collect pays nothing below level 2; after a
 * construction stage lifts the player to level 2, two collects pay 10 VC once. The constructor
 * adds the screen layouts these tests open, and the helpers open screens and press their buttons.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// Quests, the tutorial chain and achievements, from the program's start (HarbourTestBase). Data:
    /// Assets/Resources/Data/Quests (Tutorial_01/02: own 150/200 coins, reward 5 RC; GenericQuest_01),
    /// QuestChains_data.json, GenericQuests.xml and Achievement_Level2 (reach level 2, 300 XP, reward 10 VC).
    /// </summary>
    public class QuestTests : HarbourTestBase
    {
        public QuestTests()
        {
            // Each MoreScenes entry lists a screen's elements as "path:Type" with optional
            // "|field=value" settings.
            MoreScenes["HarborQuests"] = HarbourBuildingTests.QuestWindow;
            // The level-up dialog is needed because reaching level 2 in the achievement test opens
            // it; its Ok button carries BtnOk.
            MoreScenes["LevelupDialog"] = new[] { "GuiNull:CGuiElement", "TB_smallDialogTitel:CGuiTextBox", "TB_Info:CGuiTextBox", "GuiButton_Ok:CGuiButton|m_EventIdentifier=BtnOk",
                "ShopList:CRShopList|m_iNumElementsHorizontal=3|m_NumElementsPerPage=3" };
            // The achievements screen: its list and the row template with its collect button.
            MoreScenes["Achievement"] = new[] { "CurLvlTxt:CGuiTextBox", "MaxLvlTxt:CGuiTextBox", "BtnClose:CGuiButton",
                "CollectionList:CGuiList|m_iNumElementsHorizontal=1|m_NumElementsPerPage=3",
                "Achievement_Template:CGuiAchievementsCollection+CGuiElement|Background=Achievement_Template/Bg|AlvarioLogo=Achievement_Template/AlvarioLogo|CollectButton=Achievement_Template/BtnCollect"
                    + "|RewardList=Achievement_Template/Rewards|TitleTextBox=Achievement_Template/TB_Title|RootElement=Achievement_Template|ProgressTextBox=Achievement_Template/TB_Progress"
                    + "|ProgressImg=Achievement_Template/ProgressImg",
                "Achievement_Template/Bg:CGuiImageSliced+tk2dSlicedSprite", "Achievement_Template/AlvarioLogo:CGuiElement", "Achievement_Template/TB_Title:CGuiTextBox",
                "Achievement_Template/TB_Progress:CGuiTextBox", "Achievement_Template/ProgressImg:CGuiImageSliced", "Achievement_Template/BtnCollect:CGuiButton",
                "Achievement_Template/BtnCollect/GuiImageSliced_disable:CGuiImageSliced", "Achievement_Template/BtnCollect/GuiImageSliced_disable/TB:CGuiTextBox" }
                .Concat(HarbourBuildingTests.ResourceList("Achievement_Template/Rewards")).ToArray();
        }

        private static CQuest ActiveQuest(string _name)
        {
            // Maps the quest name to its id, then to the active quest; the tests rely on this
            // being null for a quest that is not active.
            return CQuestManager.Instance.GetActiveQuest(CQuestManager.Instance.GetQuestId(_name));
        }

        private static CGuiAchievements OpenAchievements()
        {
            Press(CMainGUI.currentInstance, "GuiButton_Achievments");
            // Started returns the logic that the button press has started.
            return Started<CGuiAchievements>();
        }

        /// <summary>
        /// The player presses the collect button of the achievements' one row.
        /// </summary>
        private static void Collect(CGuiAchievements _screen)
        {
            // Single throws unless the list shows exactly one achievement row, so an extra row
            // fails the test.
            CGuiButton collect = _screen.FindElement("CollectionList").GetComponentsInChildren<CGuiAchievementsCollection>().Single().CollectButton;
            // The screen's release handler is called directly with the button's event id, in the
            // same way a release on the button reaches it.
            _screen.OnGuiButtonReleased(collect, collect.EventIdentifier);
        }

        [Fact]
        public void TheTutorialsNextQuestStartsInTheSameSessionOnceTheFirstIsCollected()
        {
            StartHarbour(Save(150, 10, 0)); // Tutorial_01's 150 coins owned
            CQuest first = ActiveQuest("Tutorial_01");
            Assert.Null(ActiveQuest("Tutorial_02"));
            int rc = CPlayerManager.Instance.RC;
            // Collecting pays the quest's 5 RC at once.
            CollectQuest(first);
            Assert.Equal(rc + 5, CPlayerManager.Instance.RC);
            // The next tutorial quest is not active at once; it appears within 30 frames.
            Assert.True(EngineLoop.RunUntil(() => ActiveQuest("Tutorial_02") != null, 30));
            Assert.Null(ActiveQuest("Tutorial_01"));
            Assert.True(CQuestManager.Instance.IsQuestCompleted(first.uid));
            // The server keeps the first as done and the second as open.
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["q"].Count == 2);
            JSONNode quests = JSON.Parse(Server.GetGame(UserId))["q"];
            Assert.Equal(new[] { true, false }, new[] { quests[0]["d"].AsBool, quests[1]["d"].AsBool });
        }

        [Fact]
        public void AGenericQuestSpawnsForAReturningPlayerPastTheTutorial()
        {
            CSerializedGame save = Save(100, 10, 100); // level 1 of levels.xml; GenericQuest_01 spawns at levels 1 to 4
            AddDoneQuest(save, "Tutorial_01");
            AddDoneQuest(save, "Tutorial_02");
            // 3600 seconds before now.
            Server.NewUserLastUpdate = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600; // away longer than the spawn time
            StartHarbour(save);
            RunUntil(() => ActiveQuest("GenericQuest_01") != null);
        }

        [Fact]
        public void AnAchievementMetByPlayIsClaimedOnceFromMainGUIAndPaysOnce()
        {
            CSerializedGame save = Save(100, 10, 290); // 10 XP short of level 2
            // 290 XP plus this stage's 10 XP gives the 300 XP that level 2 needs.
            AddBuilding(save, 1, 40, 0, new SGridPos(5, 5)); // a sawmill being built: its stage 1 pays 10 XP
            StartHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;

            // Not met: the collect button pays nothing.
            CGuiAchievements screen = OpenAchievements();
            Collect(screen);
            // Below level 2 the collect leaves VC at its starting 100.
            Assert.Equal(100, player.VC);
            Press(screen, "BtnClose");
            // The wait until the logic is gone means the later OpenAchievements starts a new
            // screen.
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CGuiAchievements>() == null, 30));

            CEntityBuilding sawmill = (CEntityBuilding)CEntityManager.Instance.GetEntityByUID(1);
            RunUntil(() => sawmill.IsDuringConstruction());
            // A remaining time of zero ends the construction stage, which pays the 10 XP.
            sawmill.GetProducer<CRBuildingUpdgrader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => player.Level == 2);
            // Reaching level 2 opens the level-up dialog, and the test confirms it with Ok.
            Press(Started<CLevelupDialog>(), "GuiButton_Ok");
            // Waits for the BullsEye_active image on the achievements button to render.
            Assert.True(EngineLoop.RunUntil(() => CUnityUtils.FindScript<CGuiImage>(CMainGUI.currentInstance.FindElement("GuiButton_Achievments").gameObject, "BullsEye_active").RenderActive, 30));

            // Met: collected once, pays once.
            screen = OpenAchievements();
            Collect(screen);
            // The second collect must pay nothing: 100 + 10 = 110 VC.
            Collect(screen);
            Assert.Equal(110, player.VC);
        }
    }
}
