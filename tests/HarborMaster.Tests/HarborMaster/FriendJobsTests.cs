using System.Linq;
using MelveLio;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The friends' jobs, entered from the program's start (HarbourTestBase): MainGUI's
    /// friends list and its FriendActions, the visit of a friend's harbour and the visits summary.
    /// </summary>
    public class FriendJobsTests : HarbourTestBase
    {
        public FriendJobsTests()
        {
            MoreScenes["ForeignHarborGUI"] = new[] { "BtnTravelBack:CGuiButton" };
            MoreScenes["VisitInfoDialog"] = HarbourBuildingTests.ResourceList("ResList").Concat(new[] { "dialogBG:CGuiElement", "socialElementsBg:CGuiImageSliced",
                "FriendsList:CGuiVisitInfoFriendsList|m_ArrowLeftGameObject=FriendsList/ArrowLeft|m_iNumElementsHorizontal=5|m_NumElementsPerPage=5",
                "FriendsList/ArrowLeft:CGuiButton", "GuiButton_Ok:CGuiButton" }).ToArray();
        }

        /// <summary>
        /// A player new to the server on the device _device, its harbour _save; its user id.
        /// </summary>
        private string NewPlayer(string _device, CSerializedGame _save)
        {
            UseDevice(_device);
            Server.NewUserGame = _save.ToJSON().ToString();
            Restart();
            Started<CTitleScreen>().OnGuiButtonReleased(null, "BtnPlayAnon");
            HarbourUp();
            return UserId;
        }

        /// <summary>
        /// The friends in MainGUI's friends list, by id (the empty add-friend slots left out).
        /// </summary>
        private static string[] ListedFriends()
        {
            return CMainGUI.currentInstance.FindElement("FriendsList").GetComponentsInChildren<CGuiFriendsElement>().Where(e => e.Friend != null).Select(e => e.Friend.Id).ToArray();
        }

        /// <summary>
        /// The player taps the friend _id in MainGUI's friends list: the FriendActions bar opens for it.
        /// </summary>
        private static void OpenFriendActions(string _id)
        {
            CGuiFriendsElement friend = CMainGUI.currentInstance.FindElement("FriendsList").GetComponentsInChildren<CGuiFriendsElement>().Single(e => e.Friend != null && e.Friend.Id == _id);
            Tap(CUnityUtils.FindScript<CGuiButton>(friend.gameObject, "BtnAddOrShow"));
        }

        /// <summary>
        /// FriendActions' visit button for the friend _id: its harbour comes up.
        /// </summary>
        private static void Visit(string _id)
        {
            OpenFriendActions(_id);
            Press(CMainGUI.currentInstance, "GuiButton_Visit");
            Assert.True(EngineLoop.RunUntil(() => CEntityManager.Instance.isForeignHarborLoaded && CVisitManager.Instance.visitedPlayer != null, 600));
            EngineLoop.RunFrames(20);
        }

        [Fact]
        public void AFriendRemovedThroughFriendActionsLeavesTheFriendsListAtOnceAndForGood()
        {
            StartHarbour(Save(100, 10, 0));
            Server.AddUser("f1", "Bea");
            Server.SetFriendState(UserId, "f1", (int)Friend.EState.FRIEND);
            Restart();
            HarbourUp();
            Assert.Equal(new[] { "f1" }, ListedFriends());

            OpenFriendActions("f1");
            Press(CMainGUI.currentInstance, "GuiButton_Remove");
            Press(Started<CYesNoDialog>(), "GuiButton_Yes");
            Assert.True(EngineLoop.RunUntil(() => ListedFriends().Length == 0, 600));

            Restart();
            HarbourUp();
            Assert.Empty(ListedFriends());
        }

        [Fact]
        public void AFriendHelpsUpToTheLimitAndTheOwnerIsPaidWithinTheCapsAtItsNextSignIn()
        {
            // B owns four small cargo ships at their piers; A, done with the tutorial, is B's friend.
            CSerializedGame saveB = Save(100, 10, 0);
            for (int i = 0; i < 4; i++)
            {
                AddBuilding(saveB, 1 + i, 10, 1, new SGridPos(8 + 4 * i, 31));
                AddShip(saveB, 10 + i, CEntityShip.EState.READY_FOR_DEPARTURE, 1 + i, 1);
            }
            string b = NewPlayer("b", saveB);
            CSerializedGame saveA = Save(100, 10, 0);
            AddDoneQuest(saveA, "Tutorial_01");
            AddDoneQuest(saveA, "Tutorial_02"); // Globals.xml LastTutorialQuest
            string a = NewPlayer("a", saveA);
            Server.SetFriendState(a, b, (int)Friend.EState.FRIEND);
            Restart();
            HarbourUp();

            // A visits B from the friends list and helps each ship: MaxForeignHarborHelpActions (3) taken, the fourth refused.
            Visit(b);
            for (int i = 0; i < 4; i++)
            {
                PressOverhead(CEntityManager.Instance.GetEntityByUID(10 + i), "friendAction");
            }
            Assert.Equal(3, CVisitManager.Instance.numHelpActionsDone);
            CDialog refused = Started<CDialog>();
            Assert.Equal("NoHelpActionLeft", refused.Identifier);
            Press(refused, "GuiButton_Ok");
            Press(CLogicManager.Instance.GetLogic<CForeignHarborGUI>(), "BtnTravelBack");
            Assert.True(EngineLoop.RunUntil(() => !CEntityManager.Instance.isForeignHarborLoaded, 600));
            Assert.True(EngineLoop.RunUntil(() => Server.Calls.Any(c => c.Form.ContainsKey("msg") && c.Form["msg"].Contains("\"o\":\"" + b + "\"")), 3000));
            // The server keeps the helps: a second visit has none left.
            Visit(b);
            Assert.Equal(0, CVisitManager.Instance.numHelpActionsLeft);

            // B's next sign-in: the visits summary lists A and, closed, pays the three helps' 600 VC (Ships.xml) up to the 500 VC cap (Globals.xml).
            UseDevice("b");
            Restart();
            HarbourUp();
            CVisitInfoDialog summary = Started<CVisitInfoDialog>();
            Assert.Equal(new[] { a }, summary.FindElement("FriendsList").GetComponentsInChildren<CGuiVisitInfoFriendsElement>().Select(e => e.Friend.Id));
            int vc = CPlayerManager.Instance.VC;
            Press(summary, "GuiButton_Ok");
            Assert.Equal(vc + 500, CPlayerManager.Instance.VC);
        }
    }
}
