using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// Ship and production jobs, entered from the program's start (HarbourTestBase).
    /// </summary>
    public class ShipJobsTests : HarbourTestBase
    {
        public ShipJobsTests()
        {
            MoreScenes["MissingBuildingDialog"] = new[] { "dialogBG:CGuiElement", "TB_smallDialogTitel:CGuiTextBox", "TB_Info:CGuiTextBox", "Img_Building:CGuiImage",
                "GuiButton_Link:CGuiButton|m_EventIdentifier=BtnLink", "GuiButton_Ok:CGuiButton|m_EventIdentifier=BtnOk" };
            MoreScenes["BuildingInfoMenu"] = new[] { "BuildingInfo_BG:CGuiImageSliced", "ContentBg:CGuiImageSliced", "BtnCloseBg:CGuiButton|pos=300,250", "SafeKlicks:CGuiElement",
                "GeneralRoot:CBuildingInfoComponentGeneral", "GeneralRoot/TB_Titel:CGuiTextBox", "GeneralRoot/ObjectInfoTxt:CGuiTextBox", "GeneralRoot/IconLvl:CGuiElement", "GeneralRoot/ObjectImage:CGuiImage",
                "ProductionRoot:CBuildingInfoComponentProduction", "ProductionRoot/TB_StartProduction:CGuiTextBox", "ProductionRoot/BtnProduction:CGuiButton",
                "ProductionRoot/ResCostsTemplate:CGuiResourceList|m_resourceListRoot=ProductionRoot/ResCostsTemplate/Root|m_iconTemplate=ProductionRoot/ResCostsTemplate/Icon",
                "ProductionRoot/ResCostsTemplate/Root:CGuiElement", "ProductionRoot/ResCostsTemplate/Icon:CGuiResourceIcon+CGuiElement|ResourceImage=ProductionRoot/ResCostsTemplate/Icon/Image|RCButton=ProductionRoot/ResCostsTemplate/Icon/RCButton",
                "ProductionRoot/ResCostsTemplate/Icon/Image:CGuiImage", "ProductionRoot/ResCostsTemplate/Icon/RCButton:CGuiButton", "ProductionRoot/ResCostsTemplate/Icon/RCButton/TB_RCBuy:CGuiTextBox",
                "ProductionRoot/ResListOut:CGuiResourceList|m_resourceListRoot=ProductionRoot/ResListOut/Root|m_iconTemplate=ProductionRoot/ResListOut/Icon",
                "ProductionRoot/ResListOut/Root:CGuiElement", "ProductionRoot/ResListOut/Icon:CGuiResourceIcon+CGuiElement|ResourceImage=ProductionRoot/ResListOut/Icon/Image", "ProductionRoot/ResListOut/Icon/Image:CGuiImage",
                "UpgradeRoot:CBuildingInfoComponentUpgrade", "HarborMasterRoot:CBuildingInfoComponentHarborMaster", "DryDockRoot:CBuildingInfoComponentDryDock", "InfoStorageRoot:CBuildingInfoComponentStorage",
                "InfoPierRoot:CBuildingInfoComponentPier", "InfoDecoRoot:CBuildingInfoComponentDecoration", "InfoWreckingWharfRoot:CBuildingInfoComponentWrecking", "InfoRepairRoot:CBuildingInfoComponentRepair",
                "InfoEnergyRoot:CBuildingInfoComponentEnergy", "InfoNavigationRoot:CBuildingInfoComponentNavigation", "InfoProductionRoot:CBuildingInfoComponentInfoProduction", "CollectorRoot:CBuildingInfoComponentCollector" };
        }

        [Fact]
        public void AShipFromTheSaveDocksAtAPierUnloadsAndLoads()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 10, 1, new SGridPos(20, 31)); // a small cargo pier on the last land row
            AddShipOnTrip(save, 2);
            StartHarbour(save);
            CEntityShip cargoShip = (CEntityShip)CEntityManager.Instance.GetEntityByUID(2);
            CEntityDockableBuilding pier = (CEntityDockableBuilding)CEntityManager.Instance.GetEntityByUID(1);
            Assert.Equal(CEntityShip.EState.OFFSHORE, cargoShip.state);

            // The trip ends: the ship brings its destination as cargo and waits on the radar.
            cargoShip.GetProducer<COffshoreProducer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.IsReadyToEnterHarbor());
            Assert.Equal(CRTypes.EWorldLocation.CYPRUS, cargoShip.cargo);

            // MainGUI's radar button opens the ship menu; the ship's button calls it in.
            Press(CMainGUI.currentInstance, "BtnRadar");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu") != null && CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu").m_bStarted, 30));
            CLogicGui menu = CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu");
            EngineLoop.RunFrames(2);
            CShipMenuButton entry = menu.FindElement("ShopList").GetComponentsInChildren<CShipMenuButton>().Single(b => b.ship == cargoShip);
            Tap(entry.button);
            Assert.True(EngineLoop.RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_UNLOADING, 3000));
            Assert.Same(pier, cargoShip.pier);
            Assert.Equal(pier.GetDockingPosition(), cargoShip.GridPosition);

            // The overhead button over the ship starts the unloading: Ships.xml's 60 s at the pier's stage.
            EngineLoop.RunFrames(2);
            PressOverhead(cargoShip, "shipUnloading");
            CShipUnloader unloader = cargoShip.GetProducer<CShipUnloader>();
            Assert.Equal(CEntityShip.EState.UNLOADING, cargoShip.state);
            Assert.Equal(60, unloader.TimeSpan.SecondsTotal);
            unloader.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_LOADING);
            Assert.Equal(CRTypes.EWorldLocation.NONE, cargoShip.cargo);

            // Then the loading button, and the ship is ready to depart.
            EngineLoop.RunFrames(2);
            PressOverhead(cargoShip, "shipLoading");
            Assert.Equal(CEntityShip.EState.LOADING, cargoShip.state);
            cargoShip.GetProducer<CShipLoader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_DEPARTURE);
            Assert.Equal(1, cargoShip.numTravelsDone);
        }

        [Fact]
        public void AProducerPaysItsInputMakesItsOutputAndTheClaimStopsAtTheStorageLimit()
        {
            CSerializedGame save = Save(100, 10, 0);
            save.player.wood = 46; // the harbour master's storage holds 50
            AddBuilding(save, 1, 40, 1, new SGridPos(20, 20)); // the Sawmill: 1 energy in, 10 wood out, 300 s
            StartHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;
            CEntityBuilding sawmill = (CEntityBuilding)CEntityManager.Instance.GetEntityByUID(1);
            CBuildingResourceProducer producer = sawmill.GetProducer<CBuildingResourceProducer>();
            Assert.Equal(50, player.WoodMax);

            // A tap on the sawmill opens its info menu; its production button starts the production.
            Tap(new SGridPos(20, 20));
            CBuildingInfoMenu2 menu = Started<CBuildingInfoMenu2>();
            Tap((CGuiButton)menu.FindElement("BtnProduction"));
            Assert.True(producer.IsRunning);
            Assert.Equal(9, player.Energy);
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CBuildingInfoMenu2>() == null, 30)); // the menu closes

            // 300 s later it finishes and pays out 10 wood, of which 4 fit; the claim icon flies to the counter.
            producer.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => CMainGUI.currentInstance.FindElement("RootClaimIcons").GetComponentsInChildren<CClaimIcon2>().Length == 1);
            Assert.Equal(50, player.Wood);
            CMissingBuildingDialog full = Started<CMissingBuildingDialog>(); // the storage is full: it names the wood storage (148)
            Press(full, "GuiButton_Ok");
            CClaimIcon2 icon = CMainGUI.currentInstance.FindElement("RootClaimIcons").GetComponentInChildren<CClaimIcon2>();
            CMainGUI.currentInstance.OnGuiButtonReleased(icon.button, icon.button.EventIdentifier);
            Assert.True(icon.claimed);
            RunUntil(() => icon == null);
            Assert.Equal(50, player.Wood);
            JSONNode wood = null;
            RunUntil(() => (wood = Kpis().FirstOrDefault(k => k["t"].AsInt == (int)KPI.EKPIType.RESOURCE && k["d"]["t"].AsInt == (int)CRTypes.EResourceType.WOOD)) != null);
            Assert.Equal((int)KPI.EKPIReason.REASON_PRODUCTION, wood["d"]["r"].AsInt);
            Assert.Equal(4, wood["d"]["d"].AsInt);
            Assert.Equal(producer.uid, wood["d"]["u"].AsInt);
        }

        /// <summary>
        /// The KPIs the server stand-in received for this user, as sent.
        /// </summary>
        private JSONNode[] Kpis()
        {
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1))).ToArray();
        }
    }
}
