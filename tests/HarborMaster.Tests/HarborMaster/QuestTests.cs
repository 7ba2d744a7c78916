using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// Quests, the tutorial chain and achievements on the engine stand-in, with the local game
    /// service. Data: Assets/Resources/Data/Quests (Tutorial_01/02: own 150/200 coins, reward
    /// 5 RC; GenericQuest_01), QuestChains_data.json, GenericQuests.xml and Achievement_Level2
    /// (reach level 2, 300 XP, reward 10 VC).
    /// </summary>
    public class QuestTests : GameServiceTestBase
    {
        private static CSignInData StartGame()
        {
            CRGlobals.GAME_SERVICE_TYPE = "LOCAL";
            StartManagers();
            CDralaviaMasterManager.Instance.AddManager<CKPIManager>("KPIManager");
            CDralaviaMasterManager.Instance.AddManager<CAchievementManager>("AchievementManager");
            CSignInData data = ((CSignInResponse)SignIn()).data;
            StartPlaying();
            CQuestManager.Instance.updatingEnabled = true;
            return data;
        }

        /// <summary>
        /// The quest, player and achievement part of CGameLogic's LoadOwnHarbor and ReloadGameData.
        /// </summary>
        private static void LoadHarbor(CSerializedGame _game)
        {
            CQuestManagerSerialData quests = new CQuestManagerSerialData();
            quests.quests = _game.quests;
            CQuestManager.Instance.OnDeSerialize(quests);
            CPlayerManager.Instance.OnDeSerialize(_game.player);
            CAchievementManagerSerialData achievements = new CAchievementManagerSerialData();
            achievements.achievements = _game.achievements;
            CAchievementManager.Instance.OnDeSerialize(achievements);
            CQuestManager.Instance.ValidateQuestChains();
            CQuestManager.Instance.SetQuestUpdatesEnabled(true);
        }

        private static CQuest ActiveQuest(string _name)
        {
            return CQuestManager.Instance.GetActiveQuest(CQuestManager.Instance.GetQuestId(_name));
        }

        /// <summary>
        /// Brings the player to the 150 coins Tutorial_01 asks for and collects its reward.
        /// </summary>
        private static void FinishFirstQuest(CQuest _quest)
        {
            CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 50, false, null);
            Assert.True(EngineLoop.RunUntil(() => _quest.RewardCollectable, 10));
            _quest.CollectReward();
        }

        private static bool SavedAsDone(int _uid)
        {
            SimpleJSON.JSONNode quests = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("localDB", "{}"))["q"];
            for (int i = 0; quests != null && i < quests.Count; i++)
            {
                if (quests[i]["u"].AsInt == _uid && quests[i]["d"].AsBool) return true;
            }
            return false;
        }

        [Fact]
        public void AMetQuestPaysItsRewardEndsAndKeepsItsStateThroughSerialize()
        {
            LoadHarbor(StartGame().game);
            Assert.Contains("GenericQuest_01", CQuestManager.Instance.GetQuestNames());
            CQuest quest = ActiveQuest("Tutorial_01");
            EngineLoop.RunFrames(3);
            Assert.False(quest.RewardCollectable);
            Assert.Equal(new[] { false }, quest.GetStates());

            int rc = CPlayerManager.Instance.RC;
            FinishFirstQuest(quest);
            Assert.Equal(rc + 5, CPlayerManager.Instance.RC);
            quest.CollectReward();
            Assert.Equal(rc + 5, CPlayerManager.Instance.RC);

            CQuest copy = CQuestManager.Instance.CreateQuestFromPrefab("Tutorial_01");
            copy.DeSerialize(new CSerializedQuest(quest.Serialize().ToJSON()));
            copy.Update();
            Assert.True(copy.IsDone && copy.IsSuccessfull);
            Assert.False(copy.RewardCollectable);

            Assert.True(EngineLoop.RunUntil(() => ActiveQuest("Tutorial_01") == null, 10));
            Assert.True(CQuestManager.Instance.IsQuestCompleted(quest.uid));
        }

        [Fact]
        public void TheNextTutorialQuestStartsOnceTheFirstHasEnded()
        {
            LoadHarbor(StartGame().game);
            CQuest first = ActiveQuest("Tutorial_01");
            Assert.Null(ActiveQuest("Tutorial_02"));
            FinishFirstQuest(first);
            Assert.True(EngineLoop.RunUntil(() => ActiveQuest("Tutorial_01") == null, 10));
            // The ended quest is synced to the game service, and the next harbour load reads it back.
            Assert.True(EngineLoop.RunUntil(() => SavedAsDone(first.uid), 400));

            CGameServiceManager.Instance.ClearAndReset();
            CSignInData data = ((CSignInResponse)SignIn()).data;
            LoadHarbor(data.game);

            Assert.True(CQuestManager.Instance.IsQuestCompleted(first.uid));
            Assert.NotNull(ActiveQuest("Tutorial_02"));
            Assert.Null(ActiveQuest("Tutorial_01"));
        }

        [Fact]
        public void AGenericQuestSpawnsForAPlayerPastTheTutorialAndInItsLevelRange()
        {
            CSignInData data = StartGame();
            foreach (string name in new[] { "Tutorial_01", "Tutorial_02" })
            {
                CSerializedQuest done = new CSerializedQuest();
                done.uid = CQuestManager.Instance.GetQuestId(name);
                done.isDone = true;
                data.game.quests.Add(done);
            }
            data.game.player.xp = 100; // level 1 of levels.xml; GenericQuest_01 spawns at levels 1 to 4
            LoadHarbor(data.game);
            Assert.Null(ActiveQuest("GenericQuest_01"));

            // The spawner looks every 5 seconds of real time; the spawn time is waived here.
            CQuestManager.Instance.TriggerGenericQuestSpawn();
            Stopwatch clock = Stopwatch.StartNew();
            while (ActiveQuest("GenericQuest_01") == null && clock.Elapsed.TotalSeconds < 10)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(50);
            }
            Assert.NotNull(ActiveQuest("GenericQuest_01"));
        }

        [Fact]
        public void AnAchievementBecomesClaimableWhenItsConditionIsMetAndPaysOnce()
        {
            LoadHarbor(StartGame().game);
            CAchievement achievement = CAchievementManager.Instance.GetAchievement("Achievement_Level2");
            int vc = CPlayerManager.Instance.VC;
            EngineLoop.RunFrames(3);
            Assert.False(achievement.IsDone);
            achievement.Claim();
            Assert.Equal(vc, CPlayerManager.Instance.VC);

            CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.XP, 300, false, null);
            Assert.Equal(2, CPlayerManager.Instance.Level);
            Assert.True(EngineLoop.RunUntil(() => achievement.IsDone, 10));
            achievement.Claim();
            achievement.Claim();
            Assert.True(achievement.IsClaimed);
            Assert.Equal(vc + 10, CPlayerManager.Instance.VC);
        }
    }
}
