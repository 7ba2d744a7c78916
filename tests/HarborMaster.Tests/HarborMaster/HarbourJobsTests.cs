using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The harbour's jobs, entered from the program's start (HarbourTestBase) inside the CGameLogic it brings up.
    /// </summary>
    public class HarbourJobsTests : HarbourTestBase
    {
        [Fact]
        public void ASawmillIsBoughtInTheShopBuiltAndRewardedAndTheServerGetsIt()
        {
            StartHarbour(Save(800, 10, 100)); // level 1 of levels.xml
            CPlayerManager player = CPlayerManager.Instance;
            Assert.NotNull(CEntityManager.Instance.HarborMasterOffice);

            // MainGUI BtnBuild, then the shop's template buttons: the wood storage needs level 2.
            Press(CMainGUI.currentInstance, "BtnBuild");
            CGuiShopMenu shop = Started<CGuiShopMenu>();
            Press(shop, "BtnShop_148");
            CDialog refused = Started<CDialog>();
            Assert.Equal("LevelTooLow", refused.Identifier);
            Press(refused, "GuiButton_Ok");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CDialog>() == null, 30));
            Assert.Equal(800, player.VC);

            Press(shop, "BtnShop_40");
            CEntityBuilding sawmill = (CEntityBuilding)CEntityManager.Instance.SpawnedEntity;
            CBuildingConstructionHUD hud = CLogicManager.Instance.GetLogic<CBuildingConstructionHUD>();
            EngineLoop.RunFrames(2);
            Press(hud, "ButtonConstruct");
            Assert.Equal(650, player.VC); // Buildings.xml: 150 VC
            Assert.Equal(9, player.Energy);

            // Stage 0 upgrades itself to stage 1; its progress bar shows over it until the 90 s are over.
            RunUntil(() => sawmill.IsDuringConstruction());
            EngineLoop.RunFrames(2);
            Assert.NotEmpty(CMainGUI.currentInstance.FindElement("RootOverheadProgressBars").GetComponentsInChildren<global::MelveLio.CGuiTimeProgressBar>());
            int xp = player.XP;
            sawmill.GetProducer<CRBuildingUpdgrader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => sawmill.CurrentStage == 1);
            Assert.Equal(xp + 10, player.XP); // the stage's reward
            RunUntil(() => KpiTypes().Contains((int)KPI.EKPIType.BUILDING_CONSTRUCTED));
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["b"].Count == 2);
            Assert.Equal(40, JSON.Parse(Server.GetGame(UserId))["b"][1]["i"].AsInt);
        }
    }
}
