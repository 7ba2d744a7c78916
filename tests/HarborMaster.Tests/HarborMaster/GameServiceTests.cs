/*
 * Runs the game-service manager on its own engine world, with no title screen or loadup, and
 * checks that the local service keeps a player's changes. Each test's constructor and Dispose
 * clear the master-manager singleton, the engine loop and the stored "localDB" entry, so no
 * managers or saved data carry over between tests. A test selects the service type, calls
 * StartManagers, then SignIn, and StartPlaying before any Sync call. To check persistence, a test
 * waits for the synced data to show up in PlayerPrefs, then calls ClearAndReset and signs in
 * again, so the second answer is rebuilt from what was stored.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// A fresh engine world with the managers the game-service jobs use, added in CRGameInit's
    /// order; a new master manager is made for each test.
    /// </summary>
    public abstract class GameServiceTestBase : IDisposable
    {
        protected GameServiceTestBase()
        {
            MasterManagerReset.Reset();
            EngineLoop.Reset();
            Resources.RootPath = RepoAssets();
            // Deleting the stored database means a local sign-in starts from the default player
            // data; the first test relies on this when it expects 50 wood.
            PlayerPrefs.DeleteKey("localDB");
        }

        public virtual void Dispose()
        {
            MasterManagerReset.Reset();
            EngineLoop.Reset();
            // Tests set this static to "LOCAL", and it would otherwise stay set for whichever test
            // runs next.
            CRGlobals.GAME_SERVICE_TYPE = "HTTP";
        }

        protected static void StartManagers()
        {
            CDralaviaMasterManager m = CDralaviaMasterManager.Instance;
            m.AddManager<CLogicManager>("LogicManager");
            m.AddManager<CLogicQueueManager>("LogicQueueManager");
            m.AddManager<CLanguageManager>("LanguageManager");
            // The language manager is initialised right after it is added, before any later
            // manager exists; the Alvario interaction manager adds itself through its own static
            // call.
            CLanguageManager.Instance.Init();
            m.AddManager<CRStaticDataManager>("StaticDataManager");
            m.AddManager<CEntityManager>("EntityManager");
            m.AddManager<global::Dralavia.Http.CHttpRequestManager2>("HttpRequestManager2");
            m.AddManager<CHarborManager>("HarborManager");
            m.AddManager<CVisitManager>("VisitManager");
            m.AddManager<CPlayerManager>("PlayerManager");
            m.AddManager<CInventoryManager>("InventoryManager");
            CAlvarioInteractionManager.AddManager();
            m.AddManager<CUserInfoManager>("UserInfoManager");
            m.AddManager<CFriendsManager>("FriendManager");
            m.AddManager<CGameServiceManager>("GameServiceManager");
            m.AddManager<CQuestManager>("QuestManager");
            m.AddManager<CNewsManager>("NewsManager");
        }

        /// <summary>
        /// ReInit and SignIn as the loadup does; returns the sign-in answer.
        /// </summary>
        protected static CAsyncResponse SignIn()
        {
            CAsyncResponse response = null;
            // The handler only records the answer; it is unhooked afterwards so a second SignIn in
            // the same test does not also write into this call's variable.
            Action<CAsyncResponse> onSignIn = r => response = r;
            CGameServiceManager.Instance.ReInit();
            CGameServiceManager.Instance.delegateSignInResponse += onSignIn;
            CGameServiceManager.Instance.SignIn();
            // The answer arrives while the engine loop runs, so frames are run until the handler
            // has fired, and the assert fails the test if it never does.
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            CGameServiceManager.Instance.delegateSignInResponse -= onSignIn;
            return response;
        }

        /// <summary>
        /// What CGameLogic does once the own harbor is loaded.
        /// </summary>
        protected static void StartPlaying()
        {
            CGameServiceManager.Instance.updatingEnabled = true;
            CGameServiceManager.Instance.ResetFramesSinceLastSyncQueueChange();
            CGameServiceManager.Instance.SetPlayingModeEnabled();
        }

        internal static string RepoAssets([CallerFilePath] string _thisFile = "")
        {
            // tests/HarborMaster.Tests/HarborMaster/<file> -> repo root
            return Path.Combine(Path.GetDirectoryName(_thisFile), "..", "..", "..", "Assets");
        }

        /// <summary>
        /// Deriving from the master manager gives access to its instance field; Reset destroys the
        /// managers and nulls the instance so the next Instance access makes a new one.
        /// </summary>
        internal sealed class MasterManagerReset : CDralaviaMasterManager
        {
            public static void Reset()
            {
                if (instance != null)
                {
                    instance.DestroyAllManagers();
                }
                instance = null;
            }
        }
    }

    public class GameServiceTests : GameServiceTestBase
    {
        [Fact]
        public void LocalServiceSignsInWithDefaultDataAndKeepsASyncedChange()
        {
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();

            CSignInData data = ((CSignInResponse)SignIn()).data;
            Assert.Equal(50, data.game.player.wood); // Data/CPlayerManager_default_0

            StartPlaying();
            // The change is made on a copy, so the first sign-in's data keeps its 50 wood.
            CSerializedPlayer player = (CSerializedPlayer)data.game.player.Clone();
            player.wood = 80;
            CGameServiceManager.Instance.SyncPlayerData(player);
            CSerializedStationary building = new CSerializedStationary();
            building.uid = 7;
            building.id = 1;
            building.gridPos = new SGridPos(3, 4);
            building.stage = 1;
            CGameServiceManager.Instance.SyncStationary(building);
            // This waits only for the player's wood to reach the stored database; the building
            // sync is checked after the second sign-in, through its grid position.
            Assert.True(EngineLoop.RunUntil(() => JSON.Parse(PlayerPrefs.GetString("localDB", "{}"))["d"]["wd"].AsInt == 80, 400));

            // The second sign-in reads back the same PlayerPrefs entry, since nothing deletes it
            // before the test ends.
            CGameServiceManager.Instance.ClearAndReset();
            data = ((CSignInResponse)SignIn()).data;
            Assert.Equal(80, data.game.player.wood);
            Assert.Equal(4, data.game.stationaries.GetByUID(7).gridPos.y);
        }

        [Fact]
        public void LocalServiceKeepsAWorldLocationsDiscoveredItemsOnce()
        {
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();
            SignIn();
            StartPlaying();

            CSerializedWorldLocationProgress progress = new CSerializedWorldLocationProgress();
            progress.location = CRTypes.EWorldLocation.CYPRUS;
            progress.discoveredItems.Add(1);
            CGameServiceManager.Instance.SyncWorldLocationProgress(progress);
            Assert.True(EngineLoop.RunUntil(() => JSON.Parse(PlayerPrefs.GetString("localDB", "{}"))["w"].Count == 1, 400));
            // The copy carries items 1 and 2 for the same location, so the final check expects a
            // single Cyprus entry holding both items, not two entries.
            progress = (CSerializedWorldLocationProgress)progress.Clone();
            progress.discoveredItems.Add(2);
            CGameServiceManager.Instance.SyncWorldLocationProgress(progress);
            Assert.True(EngineLoop.RunUntil(() => JSON.Parse(PlayerPrefs.GetString("localDB", "{}"))["w"][0]["i"].Count >= 2, 400));

            CGameServiceManager.Instance.ClearAndReset();
            CSignInData data = ((CSignInResponse)SignIn()).data;
            Assert.Equal(new[] { 1, 2 }, data.game.worldLocationProgress.GetByUID((int)CRTypes.EWorldLocation.CYPRUS).discoveredItems);
        }

        [Fact]
        public void LocalServiceAnswersKeepAlive()
        {
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();
            // The service is built and re-initialised directly, without the manager, so the
            // keep-alive answer comes from it alone.
            CLocalGameService service = new CLocalGameService();
            service.ReInit();

            CAsyncResponse response = null;
            IGameServiceRequest request = service.CreateRequest();
            request.AddCallback(r => response = r);
            request.KeepAlive();

            Assert.True(EngineLoop.RunUntil(() => response != null, 10));
            // The one-second margin allows the clock to tick over between the answer and this
            // check.
            Assert.True(((CKeepAliveResponse)response).data.serverTime >= SRDateTime.Now().Seconds - 1);
        }
    }
}
