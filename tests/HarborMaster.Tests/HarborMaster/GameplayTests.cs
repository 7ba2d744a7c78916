using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Dralavia.Http;
using Dralavia.Logging;
using Dralavia.Plugins;
using Dralavia.Plugins.Alvario;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// A harbour on the engine stand-in: CRGameInit's managers, the tile map and entity roots the
    /// "Terrain" scene holds, and the own harbour loaded from the server stand-in's sign-in as
    /// CGameLogic.LoadOwnHarbor does. The MainGUI scene is not written: an overhead element, progress
    /// bar or claim icon has nowhere to go, so a job stops where it would show one, and entity updates
    /// (CEntityManager.updatingEnabled, the switch CGameLogic uses while loading) stay off while a
    /// producer with a progress bar runs.
    /// </summary>
    public abstract class HarbourByHandTestBase : GameServiceTestBase
    {
        protected readonly GameServer Server;
        protected string UserId;

        protected HarbourByHandTestBase()
        {
            Server = GameServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", Server.ProxyUrl);
            CRGlobals.SOLLAFEN_CONNECTION_ENABLED = false; // the code's own switch: CDummySollafenPluginWrapper
            StartGameManagers();
        }

        public override void Dispose()
        {
            ScreenTests.CloseScreens();
            base.Dispose();
            CRGlobals.SOLLAFEN_CONNECTION_ENABLED = true;
            Environment.SetEnvironmentVariable("http_proxy", null);
            Server.Stop();
        }

        /// <summary>
        /// CRGameInit.InitLocalization and StartManager, in their order, without the payment and tween init.
        /// </summary>
        protected static void StartGameManagers()
        {
            CDralaviaMasterManager m = CDralaviaMasterManager.Instance;
            m.AddManager<CLanguageManager>("LanguageManager");
            CLanguageManager.Instance.Init();
            m.AddManager<CInputManager>("InputManager");
            m.AddManager<CAudioManager>("AudioManager").SetMuteAllCategories(true);
            CGuiManager.PreventGuiScalingOnResolutionChange = true;
            m.AddManager<CGuiManager>("GuiManager");
            m.AddManager<CLogicManager>("LogicManager");
            m.AddManager<CLogicQueueManager>("LogicQueueManager");
            m.AddManager<CHTTPLogManager>("HTTPLogManager");
            m.AddManager<CRStaticDataManager>("StaticDataManager");
            m.AddManager<CEntityFactory>("EntityFactory");
            m.AddManager<CEntityManager>("EntityManager");
            m.AddManager<CProductionManager>("ProductionManager");
            m.AddManager<CRPathfindingManager>("PathfindingManager");
            m.AddManager<CHttpRequestManager2>("HttpRequestManager2");
            m.AddManager<CPreferencesManager>("PreferencesManager");
            m.AddManager<CHarborManager>("HarborManager");
            m.AddManager<CVisitManager>("VisitManager");
            m.AddManager<CPlayerManager>("PlayerManager");
            m.AddManager<CWorldManager>("WorldManager");
            m.AddManager<CInventoryManager>("InventoryManager");
            m.AddManager<CGarageManager>("GarageManager");
            CExternalInterfaceManager.AddManager();
            CAlvarioInteractionManager.AddManager();
            m.AddManager<CUserInfoManager>("UserInfoManager");
            m.AddManager<CFriendsManager>("FriendManager");
            m.AddManager<CGameServiceManager>("GameServiceManager");
            m.AddManager<CKPIManager>("KPIManager");
            m.AddManager<CQuestManager>("QuestManager");
            m.AddManager<CAchievementManager>("AchievementManager");
            m.AddManager<CStatisticsManager>("StatisticsManager");
            m.AddManager<CLoginDataManager>("LoginDataManager");
            m.AddManager<CSollafenManager>("SollafenManager");
            m.AddManager<CSollafenLinkAccountProcedureManager>("SollafenLinkAccountProcedureManager");
            m.AddManager<CNewsManager>("NewsManager");
            m.AddManager<CMobileAppTrackingManager>("MobileAppTrackingManager");
            m.AddManager<CLoadupManager>("LoadupManager");
            CRPathfindingManager.Instance.AddGridChangedHandler();
            CEntityFactory.Instance.LoadXMLData(); // CLoadupManager.BeginLoadup
        }

        /// <summary>
        /// The loadup's user_info request for this device; the session id goes to the interaction manager.
        /// </summary>
        protected string RequestUserInfo(string _udid)
        {
            CRequestUserInfoParams p = new CRequestUserInfoParams();
            p.deviceId = _udid;
            CAsyncResponse response = null;
            Action<CAsyncResponse> onUserInfo = r => response = r;
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse += onUserInfo;
            CAlvarioInteractionManager.Instance.RequestUserInfo(p);
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse -= onUserInfo;
            CSerializedUserInfo info = ((CRequestUserInfoResponse)response).data;
            CUserInfoManager.Instance.DeSerialize(info);
            CAlvarioInteractionManager.Instance.ChangeSessionId(info.sessionId);
            UserId = info.userId;
            return UserId;
        }

        /// <summary>
        /// What the "Terrain" scene holds for the grid: a 64 x 128 isometric tk2dTileMap in the x/z plane, land
        /// (tile 0, int value 1) in the lower left 32 x 32 tiles and water elsewhere, the highlight root
        /// and the roots of buildings and ships. Then CGameLogic.OnStart's InitTerrain.
        /// </summary>
        protected static void BuildTerrain()
        {
            GameObject mapObject = new GameObject("TileMap");
            mapObject.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            tk2dTileMap map = mapObject.AddComponent<tk2dTileMap>();
            map.width = 64;
            map.height = 128;
            map.data.tileType = tk2dTileMapData.TileType.Isometric;
            map.data.tileSize = new Vector3(20f, 10f, 0f);
            map.data.tileInfo = new[] { new tk2dRuntime.TileMap.TileInfo { intVal = 1 } };
            for (int x = 0; x < 32; x++)
            {
                for (int y = 0; y < 32; y++)
                {
                    map.SetTile(x, y, 0, 0);
                }
            }
            GameObject highlights = new GameObject("HighlightRectangles");
            CEntityStationary.EntityRootObject = new GameObject("Buildings");
            CEntityShip.EntityRootObject = new GameObject("Ships");
            // No CGameLogic holds the Terrain scene here, so a dialog would be the only logic and load
            // its scene alone; the Terrain objects are kept across that load.
            foreach (GameObject root in new[] { mapObject, highlights, CEntityStationary.EntityRootObject, CEntityShip.EntityRootObject })
            {
                UnityEngine.Object.DontDestroyOnLoad(root);
            }
            CEntityManager.Instance.InitTerrain();
        }

        /// <summary>
        /// The loadup's user info and sign-in with _game as the stored save, then CGameLogic's
        /// LoadOwnHarbor and ReloadGameData. Core managers update except the entity manager; the
        /// game service keeps the changes queued until the test lets them go (SyncNow).
        /// </summary>
        protected CSignInData LoadHarbour(CSerializedGame _game, Action _beforeSpawn = null)
        {
            RequestUserInfo("device-" + Guid.NewGuid().ToString("N"));
            Server.SetGame(UserId, _game.ToJSON().ToString());
            CSignInData data = ((CSignInResponse)SignIn()).data;
            BuildTerrain();
            CGarageManager.Instance.UpdateLastNotificationDate(new SRDateTime(data.timeLastLogin));

            CEntityManagerSerialData entities = new CEntityManagerSerialData();
            entities.stationaries = data.game.stationaries;
            entities.ships = data.game.ships;
            CEntityManager.Instance.OnDeSerialize(entities);
            CProductionManagerSerialData producers = new CProductionManagerSerialData();
            producers.producers = data.game.producers;
            CProductionManager.Instance.OnDeSerialize(producers);
            CQuestManagerSerialData quests = new CQuestManagerSerialData();
            quests.quests = data.game.quests;
            CQuestManager.Instance.OnDeSerialize(quests);
            CPlayerManager.Instance.OnDeSerialize(data.game.player);
            CHarborManager.Instance.OnDeSerialize(data.game.harbor);
            CPreferencesManager.Instance.OnDeSerialize(data.game.preferences);
            CGarageManagerSerialData garage = new CGarageManagerSerialData();
            garage.entities = data.game.garage;
            CGarageManager.Instance.OnDeSerialize(garage);
            if (_beforeSpawn != null)
            {
                _beforeSpawn();
            }
            EngineLoop.RunFrame(); // the entities spawn
            CPlayerManager.Instance.SetHarborValuesDirty();

            CPlayerManager.Instance.updatingEnabled = true;
            CHarborManager.Instance.updatingEnabled = true;
            CProductionManager.Instance.updatingEnabled = true;
            CGarageManager.Instance.updatingEnabled = true;
            CGameServiceManager.Instance.SetPlayingModeEnabled();
            EngineLoop.RunFrame();
            return data;
        }

        /// <summary>
        /// Runs frames until _done holds: producers advance once per second of real time
        /// (CProductionManager steps when SRDateTime.Now changes).
        /// </summary>
        protected static void RunUntil(Func<bool> _done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!_done() && clock.Elapsed.TotalSeconds < 10)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(20);
            }
            Assert.True(_done());
        }

        /// <summary>
        /// One entity update (stage switches, entity syncs), then the queued changes go to the server
        /// as one "upd" and the test waits until it is stored.
        /// </summary>
        protected void SyncNow(bool _entityUpdate = true)
        {
            CEntityManager.Instance.updatingEnabled = _entityUpdate;
            EngineLoop.RunFrame();
            CEntityManager.Instance.updatingEnabled = false;
            int updates = Server.Calls.Count(c => c.Path.EndsWith("gameService.php"));
            StartPlaying();
            Assert.True(EngineLoop.RunUntil(() => Server.Calls.Count(c => c.Path.EndsWith("gameService.php")) > updates, 3000));
            EngineLoop.RunFrames(2);
            CGameServiceManager.Instance.updatingEnabled = false;
        }

        /// <summary>
        /// The KPIs of a type the server stand-in received for this user, their data as sent.
        /// </summary>
        protected JSONNode[] Kpis(KPI.EKPIType _type)
        {
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1)))
                .Where(k => k["t"].AsInt == (int)_type).Select(k => k["d"]).ToArray();
        }

        /// <summary>
        /// The KPI types the server stand-in received for this user, in order.
        /// </summary>
        protected int[] KpiTypes()
        {
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1))["t"].AsInt).ToArray();
        }

        protected static CSerializedGame Save(int _vc, int _energy, int _xp)
        {
            CSerializedGame game = new CSerializedGame();
            game.player.vc = _vc;
            game.player.energy = _energy;
            game.player.xp = _xp;
            game.harbor.harborName = "Home";
            AddBuilding(game, 0, 1, 1, new SGridPos(2, 2)); // the harbour master at stage 1
            return game;
        }

        protected static CSerializedStationary AddBuilding(CSerializedGame _game, int _uid, int _id, int _stage, SGridPos _pos)
        {
            CSerializedStationary building = new CSerializedStationary();
            building.uid = _uid;
            building.id = _id;
            building.stage = _stage;
            building.gridPos = _pos;
            _game.stationaries.Add(building);
            return building;
        }

        /// <summary>
        /// A quest the save holds as done, e.g. the last tutorial quest.
        /// </summary>
        protected static void AddDoneQuest(CSerializedGame _game, string _name)
        {
            CSerializedQuest quest = new CSerializedQuest();
            quest.uid = CQuestManager.Instance.GetQuestId(_name);
            quest.isDone = true;
            _game.quests.Add(quest);
        }
    }

    public class GameplayTests : HarbourByHandTestBase
    {
        [Fact]
        public void ABuildingIsBoughtConstructedAndUpgradedAndTheHarbourMasterStays()
        {
            LoadHarbour(Save(800, 10, 300)); // level 2 of levels.xml
            CEntityManager entities = CEntityManager.Instance;
            CPlayerManager player = CPlayerManager.Instance;
            CEntityDescriptionStationary sawmill = CEntityFactory.Instance.GetStationaryDescription(40);

            // MainGUI BtnChange (edit mode; its overlay is in the MainGUI scene), then the shop's
            // BtnTemplate and the construction HUD's BtnConstruct.
            entities.EditModeEnabled = true;
            Assert.Equal(CanConstructResult.Success, sawmill.CanConstructStage(1).result);
            entities.EnableAutomaticalEditMode();
            CSpawnStationaryParams spawn = new CSpawnStationaryParams();
            spawn.Description = sawmill;
            spawn.Pos = new SGridPos(10, 10);
            spawn.OnSuccess = CGuiShopMenu.OnBuildingBuildFinished;
            CEntityFactory.Instance.CreateAndSpawnStationary(spawn);
            Assert.True(entities.IsSelectedEntityPlaceable());
            CEntityBuilding building = (CEntityBuilding)entities.SpawnedEntity;
            entities.PlaceSelectedEntity();
            entities.DisableAutomaticalEditMode();
            Assert.Equal(650, player.VC); // Buildings.xml: 150 VC
            Assert.Equal(9, player.Energy);

            EngineLoop.RunFrame(); // placed; stage 0 upgrades itself to stage 1 (autoupgrade)
            Assert.True(building.IsDuringConstruction());
            CRBuildingUpdgrader construction = building.GetProducer<CRBuildingUpdgrader>();
            construction.SetTimeRemain(SRTimeSpan.Zero); // 90 s later
            RunUntil(() => !construction.IsRunning);
            SyncNow();
            Assert.Equal(1, building.CurrentStage);
            Assert.Equal(new[] { (int)KPI.EKPIType.RESOURCE, (int)KPI.EKPIType.RESOURCE, (int)KPI.EKPIType.BUILDING_CONSTRUCTED, (int)KPI.EKPIType.BUILDING_UPGRADED },
                KpiTypes().OrderBy(t => t).ToArray());

            // The harbour master's next stage (BtnUpgrade): 500 VC, then the grid level rises.
            CEntityHarborMaster master = entities.HarborMasterOffice;
            Assert.True(master.TryBeginUpgrade());
            Assert.Equal(150, player.VC);
            CRBuildingUpdgrader upgrade = master.GetProducer<CRBuildingUpdgrader>();
            upgrade.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => !upgrade.IsRunning);
            SyncNow();
            Assert.Equal(2, master.CurrentStage);
            Assert.Equal(1, CHarborManager.Instance.GridLevel);
            Assert.Equal(2, JSON.Parse(Server.GetGame(UserId))["b"][0]["s"].AsInt);
            Assert.False(master.TryBeginUpgrade()); // no stage 3

            // BuildingHUD BtnRemove: the harbour master is refused.
            entities.SelectEntity(master);
            new CBuildingHUD().OnGuiButtonReleased(null, "BtnRemove");
            EngineLoop.RunFrames(2);
            Assert.True(CLogicQueueManager.Instance.IsLogicQueuedOrActive("cannotRemoveBuilding"));
            Assert.Null(CLogicManager.Instance.GetLogic<CYesNoDialog>());
            Assert.Same(master, entities.GetEntityByUIDOrNull(0));
        }

        [Fact]
        public void APremiumBuildingGoesIntoTheGarageAndComesOutAgain()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 50, 1, new SGridPos(6, 6)); // Buildings.xml: the premium Lighthouse
            AddDoneQuest(save, "Tutorial_01");
            AddDoneQuest(save, "Tutorial_02"); // Globals.xml LastTutorialQuest
            LoadHarbour(save);
            CEntityManager entities = CEntityManager.Instance;
            CGarageManager garage = CGarageManager.Instance;

            // BuildingHUD BtnInventory on the selected premium building, past the tutorial.
            entities.EditModeEnabled = true;
            entities.SelectEntity(entities.GetEntityByUID(1));
            Assert.True(CQuestManager.Instance.IsTutorialCompleted());
            Assert.True(entities.GarageSelectedEntity());
            SyncNow();
            Assert.Null(entities.GetEntityByUIDOrNull(1));
            Assert.Equal(1, garage.GetNumEntities());
            Assert.Equal(50, JSON.Parse(Server.GetGame(UserId))["g"][0]["e"]["i"].AsInt);

            // InventoryMenu BtnGarage, the player drags it to (12, 12), then BtnConstruct.
            Assert.True(garage.TryCreateEntityFromGarage(garage.GetEntity(0)));
            CEntityStationary placed = (CEntityStationary)entities.SpawnedEntity;
            placed.SnapToGrid(CTerrain.TileMap, new SGridPos(12, 12));
            entities.PlaceSelectedEntity();
            SyncNow();
            Assert.Equal(0, garage.GetNumEntities());
            Assert.Equal(1, placed.CurrentStage);
            Assert.Equal(new SGridPos(12, 12), placed.GridPosition);
            Assert.Equal(new[] { 18, 19, 20, 21 }, KpiTypes().OrderBy(t => t).ToArray()); // entry added/claimed, added from/put into garage
        }

        [Fact]
        public void AProducerPaysItsInputMakesItsOutputAndTheClaimStopsAtTheStorageLimit()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 40, 1, new SGridPos(6, 6)); // the Sawmill: 1 energy in, 10 wood out, 300 s
            CSignInData data = LoadHarbour(save);
            CPlayerManager player = CPlayerManager.Instance;

            // CGameLogic.ReloadGameData after a sign-in whose last update was 2 intervals and 10 s
            // ago: CEnergySpawner gives one energy per Globals.xml EnergyRegeneration (300 s).
            data.timeLastUpdate = SRDateTime.Now().Seconds - 610;
            player.CalculateOfflineProgress(data);
            Assert.Equal(12, player.Energy);

            // BuildingInfoMenu's production button.
            CEntityBuilding sawmill = (CEntityBuilding)CEntityManager.Instance.GetEntityByUID(1);
            CBuildingResourceProducer producer = sawmill.GetProducer<CBuildingResourceProducer>();
            player.AdjustResourceAmount(CRTypes.EResourceType.WOOD, player.WoodMax - 4, false, null);
            Assert.True(sawmill.TryStartResourceProduction());
            Assert.Equal(11, player.Energy);
            Assert.True(producer.IsRunning);

            // 300 s later it finishes and claims itself: 10 wood, of which 4 fit into the storage.
            // The claim icon then goes to the MainGUI scene (not written), so production stops there.
            producer.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => player.Wood == player.WoodMax);
            CProductionManager.Instance.updatingEnabled = false;
            SyncNow(false);
            JSONNode wood = Kpis(KPI.EKPIType.RESOURCE).Single(k => k["t"].AsInt == (int)CRTypes.EResourceType.WOOD && k["r"].AsInt == (int)KPI.EKPIReason.REASON_PRODUCTION);
            Assert.Equal(4, wood["d"].AsInt);
            Assert.Equal(producer.uid, wood["u"].AsInt);
            Assert.Equal(player.WoodMax, JSON.Parse(Server.GetGame(UserId))["d"]["wd"].AsInt);
        }

        [Fact]
        public void AShipComesBackFromItsTripDocksUnloadsAndThenWantsRepairOrWrecking()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 10, 1, new SGridPos(20, 30)); // a small cargo pier on the shore
            CSerializedShip ship = new CSerializedShip();
            ship.uid = 5;
            ship.id = 1000000; // Ships.xml: small cargo ship
            ship.state = CEntityShip.EState.OFFSHORE;
            ship.numTravelsDone = 4; // Globals.xml ShipTravelsUntilRepairRequired: 5
            save.ships.Add(ship);
            CSerializedProducer trip = new CSerializedProducer();
            trip.uid = 0;
            trip.ownerUid = 5;
            trip.typeId = CEntityFactory.GetTypeId(typeof(COffshoreProducer));
            trip.state = CRProducerBase.EState.RUNNING;
            trip.beginTime = SRDateTime.Now().Seconds - 10;
            trip.duration = 600;
            trip.userdata2 = (int)CRTypes.EWorldLocation.CYPRUS;
            save.producers.Add(trip);
            // What the prefabs hold beyond a placeholder: the ship's model and effects children, the
            // pier's visit points (berth and approach, on the water).
            LoadHarbour(save, () =>
            {
                CVisual visual = CEntityManager.Instance.GetEntityByUID(5).Visual;
                new GameObject("Model").transform.parent = visual.transform;
                new GameObject("EffectsRoot").transform.parent = visual.transform;
                ((CEntityStationary)CEntityManager.Instance.GetEntityByUID(1)).VisualStationary.visitPoints = new[] { new Vector2(0f, 3f), new Vector2(0f, 6f) };
            });
            CEntityShip cargoShip = (CEntityShip)CEntityManager.Instance.GetEntityByUID(5);
            CEntityDockableBuilding pier = (CEntityDockableBuilding)CEntityManager.Instance.GetEntityByUID(1);

            // The trip ends: the ship brings its destination as cargo and waits on the radar.
            cargoShip.GetProducer<COffshoreProducer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.IsReadyToEnterHarbor());
            Assert.Equal(CRTypes.EWorldLocation.CYPRUS, cargoShip.cargo);
            Assert.True(cargoShip.IsNeedingRepair());

            // The radar's entry: a path through the water to the pier, then the berth. The unloading
            // button it shows there goes to the MainGUI scene (not written).
            Assert.True(cargoShip.TryEnterHarbor());
            CEntityManager.Instance.updatingEnabled = true;
            Assert.True(EngineLoop.RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_UNLOADING, 3000));
            CEntityManager.Instance.updatingEnabled = false;
            Assert.Same(pier, cargoShip.pier);
            Assert.Equal(pier.GetDockingPosition(), cargoShip.GridPosition);

            // The button pressed: unloading takes Ships.xml's 60 s at the pier's stage efficiency.
            cargoShip.OnOverheadButtonPressed("shipUnloading");
            CShipUnloader unloader = cargoShip.GetProducer<CShipUnloader>();
            Assert.Equal(CEntityShip.EState.UNLOADING, cargoShip.state);
            Assert.Equal(60, unloader.SecondsForProduction);
            unloader.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.state != CEntityShip.EState.UNLOADING);
            Assert.Equal(CEntityShip.EState.READY_FOR_REPAIR_OR_WRECKING, cargoShip.state);
            Assert.Equal(CRTypes.EWorldLocation.NONE, cargoShip.cargo);
        }

        [Fact]
        public void TheDailyLoginBonusQuestPaysTheRewardOfTheNextLevel()
        {
            CSignInData data = LoadHarbour(Save(100, 10, 0));
            Assert.Equal(-1, data.dailyLoginBonusLevel); // a first sign-in: no bonus claimed yet
            Assert.Equal(-1, data.timeLastDailyLoginBonusClaimed);
            CQuestManager.Instance.updatingEnabled = true;
            CQuestManager.Instance.SetQuestUpdatesEnabled(true);

            // CGameLogic.TriggerDailyLoginBonus's quest. CGameLogic (Terrain scene) would hand in the
            // level; without it the quest's level stays 0 and it pays level 1 of daily_login_bonus.xml.
            CQuestManager.Instance.CreateAndAddQuest(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME, true);
            CQuest quest = CQuestManager.Instance.GetActiveQuest(CQuestManager.Instance.GetQuestId(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME));
            Assert.True(EngineLoop.RunUntil(() => quest.RewardCollectable, 30));
            quest.CollectReward();
            Assert.Equal(100 + CRStaticDataManager.Instance.GetDailyLoginBonusLevelDesc(1).resourceReward.GetRowByType(CRTypes.EResourceType.VC).amount, CPlayerManager.Instance.VC);
        }
    }
}
