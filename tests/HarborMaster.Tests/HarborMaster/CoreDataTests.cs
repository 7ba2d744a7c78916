/*
 * Exercises the game's data layer against the shipped asset files. It covers loading static data
 * and rejecting a duplicate id, parsing decimals whatever the current culture, the JSON save
 * format, construction checks and XP level-ups, daily world resource boosts, and encrypted login
 * storage. The constructor and Dispose both reset the master manager singleton and the engine
 * loop, so each test registers only the managers it needs. AddStaticDataManagers registers the
 * data managers first and calls LoadXMLData only after that.
 */
using System;
using System.Globalization;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// Static data, save format, economy and login data, on the shipped Assets/ data and
    /// a fresh master manager per test.
    /// </summary>
    public class CoreDataTests : IDisposable
    {
        public CoreDataTests()
        {
            // Resetting before the test as well as after it keeps managers left by code outside
            // this class from carrying into this test.
            GameServiceTestBase.MasterManagerReset.Reset();
            EngineLoop.Reset();
            // Data is read from the repository's real Assets folder, so every expected number
            // below follows the shipped files.
            Resources.RootPath = GameServiceTestBase.RepoAssets();
        }

        public void Dispose()
        {
            GameServiceTestBase.MasterManagerReset.Reset();
            EngineLoop.Reset();
        }

        private static void AddStaticDataManagers()
        {
            CDralaviaMasterManager m = CDralaviaMasterManager.Instance;
            m.AddManager<CRStaticDataManager>("StaticDataManager");
            m.AddManager<CEntityFactory>("EntityFactory");
            m.AddManager<CEntityManager>("EntityManager");
            m.AddManager<CInventoryManager>("InventoryManager");
            CEntityFactory.Instance.LoadXMLData();
        }

        [Fact]
        public void StaticDataLoadsTheShippedFilesAndRefusesADuplicateBuildingId()
        {
            AddStaticDataManagers();

            CRStaticDataManager data = CRStaticDataManager.Instance;
            Assert.Equal(4, data.GetXPLevelTable().GetMaxLevel());
            Assert.Equal(3, data.GetMaxFleetSize(2));
            Assert.Equal(3, data.GetMaxForeignHarborHelpActions());
            Assert.Equal(new[] { 1, 2 }, data.GetWorldLocationDesc(CRTypes.EWorldLocation.CYPRUS).items);
            Assert.Equal(2, data.GetNumDailyLoginBonusLevels());

            CEntityDescriptionStationary pier = CEntityFactory.Instance.GetStationaryDescription(11);
            Assert.Equal(CEntityFactory.GetTypeId(typeof(CEntityCargoPierSmall)), pier.m_ClassId);
            Assert.Equal(100, pier.GetStageResourceCosts(1).GetRowByType(CRTypes.EResourceType.VC).amount);
            Assert.Equal(CRTypes.EShipSize.SMALL, CEntityFactory.Instance.GetShipDescription(1000000).size);
            Assert.Equal(3, CInventoryManager.Instance.GetItemsForCollection(1).Count);

            // Description 11 is already loaded, so adding it again must throw rather than replace
            // it.
            Assert.Throws<GameConfigException>(() => CEntityFactory.Instance.AddDescription(pier));
        }

        [Fact]
        public void StaticDataReadsDotDecimalsOnACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as its decimal separator. Only the loading runs under
            // it, so values such as 1.5 must still parse from dot notation, and finally restores
            // the culture even if loading throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                AddStaticDataManagers();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // These asserts run after the culture is restored, but they check values that were
            // parsed while German culture was active.
            Assert.Equal(1.5f, CRStaticDataManager.Instance.GetFloat("CountryResourceBoostFactor"));
            Assert.Equal(0.25f, CEntityFactory.Instance.GetShipDescription(1000000).RepairFactor);
            float tourists = 0f;
            Assert.True(CEntityFactory.Instance.GetStationaryDescription(30).GetHarborValuesDescription().GetHarborValue(CRTypes.EHarborValue.TOURISTSFACTOR, ref tourists));
            Assert.Equal(0.1f, tourists);
        }

        [Fact]
        public void SaveGameRoundTripsThroughJsonAndAMissingMandatoryKeyFails()
        {
            CSerializedGame game = new CSerializedGame();
            game.player.vc = 120;
            game.player.wood = 30;
            game.player.xp = 150;
            CSerializedStationary building = new CSerializedStationary();
            building.uid = 7;
            building.id = 11;
            building.gridPos = new SGridPos(3, 4);
            building.stage = 1;
            game.stationaries.Add(building);
            CSerializedShip ship = new CSerializedShip();
            ship.uid = 8;
            ship.id = 1000000;
            ship.state = CEntityShip.EState.OFFSHORE;
            ship.cargo = CRTypes.EWorldLocation.DENMARK;
            game.ships.Add(ship);
            CSerializedProducer producer = new CSerializedProducer();
            producer.uid = 9;
            producer.ownerUid = 7;
            producer.typeId = CEntityFactory.GetTypeId(typeof(CBuildingResourceProducer));
            producer.state = CRProducerBase.EState.RUNNING;
            producer.beginTime = 1000;
            producer.duration = 300;
            game.producers.Add(producer);

            // The save is serialized, parsed back and serialized again, so equal strings show that
            // each field survives the round trip.
            string json = game.ToJSON().ToString();
            CSerializedGame loaded = new CSerializedGame();
            loaded.FromJSON(JSON.Parse(json));

            Assert.Equal(json, loaded.ToJSON().ToString());
            Assert.Equal(new SGridPos(3, 4), loaded.stationaries.GetByUID(7).gridPos);
            Assert.Equal(CRTypes.EWorldLocation.DENMARK, loaded.ships.GetByUID(8).cargo);
            Assert.Equal(7, loaded.producers.GetByUID(9).ownerUid);

            // This object has an rc key but no vc key, so building a player from it must fail with
            // the PlayerData parse error.
            JSONClass noVc = new JSONClass();
            noVc["rc"].AsInt = 5;
            JSONException error = Assert.Throws<JSONException>(() => new CSerializedPlayer(noVc));
            Assert.StartsWith("Error parsing JSON PlayerData", error.Message);
        }

        [Fact]
        public void ConstructionChecksAndXPAcrossALevelBoundary()
        {
            CDralaviaMasterManager m = CDralaviaMasterManager.Instance;
            AddStaticDataManagers();
            m.AddManager<CKPIManager>("KPIManager");
            m.AddManager<CGameServiceManager>("GameServiceManager");
            m.AddManager<CPlayerManager>("PlayerManager");
            CPlayerManager player = CPlayerManager.Instance;
            CConstructionDescription fountain = CEntityFactory.Instance.GetStationaryDescription(30).m_Stages[1].constructionDesc;
            CConstructionDescription pier = CEntityFactory.Instance.GetStationaryDescription(11).m_Stages[1].constructionDesc;

            // Before any XP is added, the fountain's level requirement is what fails.
            Assert.Equal(CanConstructResult.LevelTooLow, fountain.CanConstruct(false, null).result);

            int levelReached = -1;
            player.OnPlayerLevelUp += l => levelReached = l;
            // 150 XP lifts the player to level 1 and fires OnPlayerLevelUp with 1. Level 2 needs
            // 300 XP, so 150 are still lacking.
            player.AdjustResourceAmount(CRTypes.EResourceType.XP, 150, false, new KPI.CResourceKPI(KPI.EKPIReason.REASON_LEVELUP));
            Assert.Equal(1, player.Level);
            Assert.Equal(1, levelReached);
            Assert.Equal(150, player.GetXPLackingToNextLevel()); // level 2 at 300 XP

            CanConstructResultInfo lacking = fountain.CanConstruct(false, null);
            Assert.Equal(CanConstructResult.NotEnoughResources, lacking.result);
            // With no VC yet, the check reports 50 VC lacking. The 60 VC added next covers that
            // amount.
            Assert.Equal(50, lacking.lackingResources.GetRowByType(CRTypes.EResourceType.VC).amount);

            player.AdjustResourceAmount(CRTypes.EResourceType.VC, 60, false, null);
            Assert.Equal(60, player.VC);
            Assert.Equal(CanConstructResult.Success, fountain.CanConstruct(false, null).result);

            // The pier fails for its missing building 1. That result is reported even though the
            // 60 VC held is below the 100 VC asserted earlier for the pier's stage 1 costs.
            player.AdjustResourceAmount(CRTypes.EResourceType.WOOD, 10, false, null);
            CanConstructResultInfo missing = pier.CanConstruct(false, null);
            Assert.Equal(CanConstructResult.MissingRequiredBuilding, missing.result);
            Assert.Equal(1, missing.missingBuildingId);
        }

        [Fact]
        public void EachDaysWorldBoostsTheConfiguredNumberOfCountries()
        {
            AddStaticDataManagers();
            // The draws of day 20410 give a step of 0, those of day 20424 a step of 19 (half of the 38 countries).
            foreach (int day in new[] { 20410, 20424 })
            {
                // Each world is built from a day number. The loop counts the countries whose boost
                // is not NONE and expects the configured NumCountriesWithResourceBoost on both
                // days.
                CWorld world = new CWorld(day);
                int boosted = 0;
                for (int i = 0; i < (int)CRTypes.EWorldLocation.NUM_COUNTRIES; i++)
                {
                    boosted += world.GetResourceBoost((CRTypes.EWorldLocation)i) != CRTypes.EResourceType.NONE ? 1 : 0;
                }
                Assert.Equal(CRStaticDataManager.Instance.GetInt("NumCountriesWithResourceBoost"), boosted);
            }
        }

        [Fact]
        public void LoginDataIsStoredEncryptedAndReadBack()
        {
            // Deleting the key first keeps a value stored by an earlier run from being read back.
            PlayerPrefs.DeleteKey(CLoginDataManager.PLAYERPREFS_KEY_LOGINDATA);
            CDralaviaMasterManager.Instance.AddManager<CLoginDataManager>("LoginDataManager");
            CLoginDataManager.Instance.portalUsername = "skipper";
            CLoginDataManager.Instance.portalPassword = "s3cret";
            CLoginDataManager.Instance.StoreLoginDataIfAllowed();

            string stored = PlayerPrefs.GetString(CLoginDataManager.PLAYERPREFS_KEY_LOGINDATA);
            // Neither the plain password nor the plain username may appear in the stored
            // PlayerPrefs value.
            Assert.DoesNotContain("s3cret", stored);
            Assert.DoesNotContain("skipper", stored);

            // A reset followed by a fresh manager shows that the credentials are loaded back from
            // PlayerPrefs and not kept in memory.
            GameServiceTestBase.MasterManagerReset.Reset();
            CDralaviaMasterManager.Instance.AddManager<CLoginDataManager>("LoginDataManager");
            Assert.True(CLoginDataManager.Instance.HasUsernameAndPassword());
            Assert.Equal("skipper", CLoginDataManager.Instance.portalUsername);
            Assert.Equal("s3cret", CLoginDataManager.Instance.portalPassword);
            // A string that was never encrypted makes DecryptString throw.
            Assert.Throws<Exception>(() => CEncryptionUtils.DecryptString("plain text"));
        }
    }
}
