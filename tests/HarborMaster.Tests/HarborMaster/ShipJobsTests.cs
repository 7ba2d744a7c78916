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
        public void AShipFromTheSaveDocksUnloadsLoadsAndComesBackFromACountryOfTheMap()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 11, 1, new SGridPos(20, 31)); // a small cargo pier on the last land row
            AddShipOnTrip(save, 2);
            StartHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;
            CEntityShip cargoShip = (CEntityShip)CEntityManager.Instance.GetEntityByUID(2);
            CEntityDockableBuilding pier = (CEntityDockableBuilding)CEntityManager.Instance.GetEntityByUID(1);
            Assert.Equal(CEntityShip.EState.OFFSHORE, cargoShip.state);

            // The trip ends: the ship brings its destination as cargo and waits on the radar.
            cargoShip.GetProducer<COffshoreProducer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.IsReadyToEnterHarbor());
            Assert.Equal(CRTypes.EWorldLocation.CYPRUS, cargoShip.cargo);

            // The ship's button in the radar's ship menu calls it in; it docks at the pier.
            Tap(ShipMenuEntry(cargoShip).button);
            Assert.True(EngineLoop.RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_UNLOADING, 3000));
            Assert.Same(pier, cargoShip.pier);
            Assert.Equal(pier.GetDockingPosition(), cargoShip.GridPosition);

            // The overhead button over the ship unloads it; the save's trip holds no start time, so the world of day 0 boosts: coal in Cyprus.
            Unload(cargoShip, CRTypes.EResourceType.COAL);
            Assert.Equal(CRTypes.EWorldLocation.NONE, cargoShip.cargo);

            // The loading button asks to pay the loader's 20 VC; yes pays them and loads, and the ship is ready to depart.
            EngineLoop.RunFrames(2);
            PressOverhead(cargoShip, "shipLoading");
            CResourcesYesNoDialog confirm = Started<CResourcesYesNoDialog>();
            Assert.Equal("20", confirm.FindElement("icon_VC").GetComponent<CGuiResourceIcon>().ResourceTextBox.Text);
            Assert.Equal(CEntityShip.EState.READY_FOR_LOADING, cargoShip.state);
            Press(confirm, "GuiButton_Yes");
            Assert.Equal(CEntityShip.EState.LOADING, cargoShip.state);
            Assert.Equal(80, player.VC);
            cargoShip.GetProducer<CShipLoader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_DEPARTURE);
            Assert.Equal(1, cargoShip.numTravelsDone);

            // The start button opens the world map; a country past the first three (one whose animation shows today's boost, if any), travel.
            EngineLoop.RunFrames(2);
            PressOverhead(cargoShip, "shipStart");
            CGuiWorldMap map = Started<CGuiWorldMap>();
            int country = Enumerable.Range(3, 35).FirstOrDefault(i => map.FindElement("BtnCountry_" + i.ToString("00")).GetComponent<Animation>().isPlaying);
            country = country == 0 ? 37 : country;
            Press(map, "BtnCountry_" + country.ToString("00"));
            Press(map, "BtnTravel");
            Assert.True(EngineLoop.RunUntil(() => cargoShip.state == CEntityShip.EState.OFFSHORE, 3000));

            // It comes back with that country as cargo, is called in and unloads, the country's boosted resource 1.5 times.
            cargoShip.GetProducer<COffshoreProducer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.IsReadyToEnterHarbor());
            Assert.Equal((CRTypes.EWorldLocation)country, cargoShip.cargo);
            Tap(ShipMenuEntry(cargoShip).button);
            Assert.True(EngineLoop.RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_UNLOADING, 3000));
            Unload(cargoShip, CWorldManager.Instance.GetCurrentWorld().GetResourceBoost((CRTypes.EWorldLocation)country));
        }

        /// <summary>
        /// The player unloads _ship by its overhead button: Ships.xml's 60 s, then each raw resource rises by the unloader's 10, _boost's by 15.
        /// </summary>
        private static void Unload(CEntityShip _ship, CRTypes.EResourceType _boost)
        {
            CRTypes.EResourceType[] raw = { CRTypes.EResourceType.COAL, CRTypes.EResourceType.OIL, CRTypes.EResourceType.ORE, CRTypes.EResourceType.WOOD };
            int[] before = raw.Select(t => CPlayerManager.Instance.GetResourceAmount(t)).ToArray();
            EngineLoop.RunFrames(2);
            PressOverhead(_ship, "shipUnloading");
            CShipUnloader unloader = _ship.GetProducer<CShipUnloader>();
            Assert.Equal(CEntityShip.EState.UNLOADING, _ship.state);
            Assert.Equal(60, unloader.TimeSpan.SecondsTotal);
            unloader.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => _ship.state == CEntityShip.EState.READY_FOR_LOADING);
            Assert.Equal(raw.Select((t, i) => before[i] + (t == _boost ? 15 : 10)), raw.Select(t => CPlayerManager.Instance.GetResourceAmount(t)));
        }

        [Fact]
        public void WithThePierAndTheFloatingDockTakenTheShipsGetTheDialogsThatLeadToThem()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 11, 1, new SGridPos(20, 31)); // the only small cargo pier
            AddBuilding(save, 2, 51, 1, new SGridPos(14, 34)); // the only small floating dock
            AddShip(save, 3, CEntityShip.EState.READY_FOR_REPAIR_OR_WRECKING, 1, 5); // worn out at the pier
            AddShip(save, 4, CEntityShip.EState.READY_FOR_REPAIRING, 2, 5); // waiting at the floating dock
            AddShipOnTrip(save, 5);
            StartHarbour(save);
            CEntityShip worn = (CEntityShip)CEntityManager.Instance.GetEntityByUID(3);
            CEntityShip back = (CEntityShip)CEntityManager.Instance.GetEntityByUID(5);

            // Repair for the worn ship: the floating dock is taken, so its dialog; its link takes the camera to the dock.
            EngineLoop.RunFrames(2);
            PressOverhead(worn, "shipRepair");
            Press(Started<CMissingBuildingDialog>(), "GuiButton_Link");
            RunUntil(() => CCamera2DSmooth.Instance.PositionTargetValue == (Vector2)CEntityManager.Instance.GetEntityByUID(2).Visual.transform.position);
            Assert.Same(worn.pier, CEntityManager.Instance.GetEntityByUID(1));

            // The ship back from its trip, called in: every pier is taken, so the no-free-pier dialog, whose link leads to the pier.
            back.GetProducer<COffshoreProducer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => back.IsReadyToEnterHarbor());
            Tap(ShipMenuEntry(back).button);
            Press(Started<CMissingBuildingDialog>(), "GuiButton_Link");
            RunUntil(() => CCamera2DSmooth.Instance.PositionTargetValue == (Vector2)CEntityManager.Instance.GetEntityByUID(1).Visual.transform.position);
            Assert.True(back.IsReadyToEnterHarbor());
            Assert.Null(CLogicManager.Instance.GetLogic<CErrorScreenLogic>());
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
