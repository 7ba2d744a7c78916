using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The docks' jobs: the dry dock building ships, the floating dock repairing and the wrecking
    /// wharf wrecking them, entered from the program's start (HarbourTestBase).
    /// </summary>
    public class DockJobsTests : HarbourTestBase
    {
        public DockJobsTests()
        {
            MoreScenes["BuildingInfoMenu"] = new[] { "BuildingInfo_BG:CGuiImageSliced", "ContentBg:CGuiImageSliced", "SafeKlicks:CGuiElement",
                "GeneralRoot:CBuildingInfoComponentGeneral", "GeneralRoot/TB_Titel:CGuiTextBox", "GeneralRoot/ObjectInfoTxt:CGuiTextBox", "GeneralRoot/IconLvl:CGuiElement", "GeneralRoot/ObjectImage:CGuiImage",
                "UpgradeRoot:CBuildingInfoComponentUpgrade", "ProductionRoot:CBuildingInfoComponentProduction", "HarborMasterRoot:CBuildingInfoComponentHarborMaster",
                "DryDockRoot:CBuildingInfoComponentDryDock", "DryDockRoot/TB_SHIP:CGuiTextBox", "DryDockRoot/TB_SHIP_max:CGuiTextBox", "DryDockRoot/BtnOpenShipShop:CGuiButton",
                "InfoStorageRoot:CBuildingInfoComponentStorage", "InfoPierRoot:CBuildingInfoComponentPier", "InfoDecoRoot:CBuildingInfoComponentDecoration",
                "InfoWreckingWharfRoot:CBuildingInfoComponentWrecking", "InfoRepairRoot:CBuildingInfoComponentRepair", "InfoEnergyRoot:CBuildingInfoComponentEnergy",
                "InfoNavigationRoot:CBuildingInfoComponentNavigation", "InfoProductionRoot:CBuildingInfoComponentInfoProduction", "CollectorRoot:CBuildingInfoComponentCollector", "BtnCloseBg:CGuiButton" };
            MoreScenes["ShipShopTabbed"] = new[] { "TB_HarborShopTitel:CGuiTextBox", "TabFreighters:CGuiShopTab+CGuiElement|ShopList=TabFreighters/List|RootElement=TabFreighters|CategoryName=Freighters|CategoryButton=TabFreighters/BtnTab",
                "TabFreighters/BtnTab:CGuiButton", "TabFreighters/List:CGuiList|m_iNumElementsHorizontal=3|m_NumElementsPerPage=6" };
        }

        [Fact]
        public void TheDryDockBuildsAShipThenTheFullFleetRefusesTheNext()
        {
            CSerializedGame save = Save(800, 10, 100); // level 1 of levels.xml: a fleet of 2
            AddBuilding(save, 1, 60, 1, new SGridPos(10, 31)); // the small dry dock on the shore
            AddShipOnTrip(save, 5);
            StartHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;
            CEntityDryDock dock = (CEntityDryDock)CEntityManager.Instance.GetEntityByUID(1);

            // The player taps the dock: its info menu with the dry dock's panel.
            Tap(new SGridPos(10, 31));
            CBuildingInfoMenu2 info = Started<CBuildingInfoMenu2>();
            Assert.Equal("1", info.FindElement<CGuiTextBox>("TB_SHIP").Text);
            Assert.Equal("/2", info.FindElement<CGuiTextBox>("TB_SHIP_max").Text);

            // Its panel's button opens the dock's ship shop; the cargo ship's template button builds it.
            Tap(info.FindElement<CGuiButton>("BtnOpenShipShop"));
            CGuiLogicShopTabbed shop = Started<CGuiLogicShopTabbed>();
            Assert.Null(CLogicManager.Instance.GetLogic<CBuildingInfoMenu2>());
            Press(shop, "BtnShop_1000000");
            Assert.Null(CLogicManager.Instance.GetLogic<CGuiLogicShopTabbed>());
            Assert.Equal(600, player.VC); // Ships.xml: 200 VC
            CShipProducer build = dock.GetProducer<CShipProducer>();
            Assert.True(build.IsRunning);
            build.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => CEntityManager.Instance.GetNumShips() == 2);

            // The new ship lies at the dock's berth, and the server hears of it.
            CEntityShip ship = dock.dockedShip;
            Assert.Equal(CEntityShip.EState.IDLING, ship.state);
            Assert.NotEqual(5, ship.uid);
            Assert.Equal(new SGridPos(11, 32), ship.GridPosition);
            RunUntil(() => KpiTypes().Contains((int)KPI.EKPIType.SHIP_CONSTRUCTED) && KpiTypes().Contains((int)KPI.EKPIType.SHIP_CONSTRUCTION_COMPLETED));
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["s"].Count == 2);

            // Two ships: the fleet of level 1 is full, the next build is refused with the fleet's info.
            Tap(new SGridPos(10, 31));
            Tap(Started<CBuildingInfoMenu2>().FindElement<CGuiButton>("BtnOpenShipShop"));
            Press(Started<CGuiLogicShopTabbed>(), "BtnShop_1000000");
            Assert.Equal("FleetInfo", Started<CDialog>().Identifier);
            Assert.False(build.IsRunning);
            Assert.Equal(600, player.VC);
        }

        [Fact]
        public void OneShipIsRepairedAtTheFloatingDockAndAnotherWreckedAtTheWharf()
        {
            CSerializedGame save = Save(800, 10, 100);
            AddBuilding(save, 1, 11, 1, new SGridPos(20, 31)); // two small cargo piers
            AddBuilding(save, 2, 11, 1, new SGridPos(24, 31));
            AddBuilding(save, 3, 51, 1, new SGridPos(14, 34)); // the small floating dock on the water
            AddBuilding(save, 4, 31, 1, new SGridPos(4, 31)); // the small wrecking wharf on the shore
            AddShip(save, 5, CEntityShip.EState.READY_FOR_REPAIR_OR_WRECKING, 1, 5); // worn out by its trips (Globals.xml ShipTravelsUntilRepairRequired), waiting at a pier
            AddShip(save, 6, CEntityShip.EState.READY_FOR_REPAIR_OR_WRECKING, 2, 5);
            StartHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;
            CEntityShip repaired = (CEntityShip)CEntityManager.Instance.GetEntityByUID(5);
            CEntityShip wrecked = (CEntityShip)CEntityManager.Instance.GetEntityByUID(6);

            // Each ship's overhead element: repair sends one to the floating dock, wreck the other to the wharf.
            PressOverhead(repaired, "shipRepair");
            PressOverhead(wrecked, "shipWreck");
            Assert.True(EngineLoop.RunUntil(() => repaired.state == CEntityShip.EState.READY_FOR_REPAIRING && wrecked.state == CEntityShip.EState.READY_FOR_WRECKING, 5000));
            Assert.Equal(3, repaired.pier.uid);
            Assert.Equal(4, wrecked.pier.uid);

            // At the dock, repair: Ships.xml's 200 VC at repair 0.25 for a fully worn ship; its build reward back.
            int xp = player.XP;
            PressOverhead(repaired, "shipRepair");
            Assert.Equal(CEntityShip.EState.REPAIRING, repaired.state);
            Assert.Equal(750, player.VC);
            repaired.GetProducer<CShipRepairer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => repaired.state == CEntityShip.EState.IDLING);
            Assert.Equal(0, repaired.numTravelsDone);
            Assert.Equal(xp + 10, player.XP);

            // At the wharf, wreck, and yes to the question: half the ship's costs come back, the ship is gone.
            PressOverhead(wrecked, "shipWreck");
            Press(Started<CYesNoDialog>(), "GuiButton_Yes");
            Assert.Equal(CEntityShip.EState.WRECKING, wrecked.state);
            wrecked.GetProducer<CShipWrecker>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => CEntityManager.Instance.GetNumShips() == 1);
            Assert.Equal(850, player.VC);
            RunUntil(() => KpiTypes().Contains((int)KPI.EKPIType.SHIP_DESTROYED));
            RunUntil(() => JSON.Parse(Server.GetGame(UserId))["s"].Count == 1);
        }
    }
}