/*
 * Drives the master manager through engine frames with two logging test managers: each added
 * manager gets one update per frame in the order added, and removing one by name runs its removal
 * hook and stops its updates. Both managers write to one static list, which is cleared before each
 * frame whose output is checked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.Dralavia
{
    public class CDralaviaMasterManagerTests
    {
        static readonly List<string> s_Calls = new List<string>();

        class FirstManager : CDralaviaManagerBase
        {
            /// <summary>
            /// Three decimals keep the logged time exact for the string comparisons below.
            /// </summary>
            protected internal override void OnUpdateManager(float aTimeElapsed) { s_Calls.Add(Name + " " + aTimeElapsed.ToString("0.000")); }
            protected internal override void OnRemoveManager() { s_Calls.Add(Name + " removed"); }
        }

        class SecondManager : FirstManager { }

        /// <summary>Drops the master manager the engine's previous run left, as a new start of the game would.</summary>
        class FreshMasterManager : CDralaviaMasterManager
        {
            public static void Forget() { instance = null; }
        }

        [Fact]
        public void UpdaterObjectDrivesManagersEachFrameInOrderAndRemovalNotifiesTheManager()
        {
            EngineLoop.Reset();
            // Clearing the singleton first makes the Instance access below build a master without
            // managers left by an earlier test.
            FreshMasterManager.Forget();
            s_Calls.Clear();

            CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
            master.AddManager<FirstManager>("first");
            EngineLoop.RunFrame();
            // Only the second frame's output is compared; whatever the first frame logged is
            // dropped.
            s_Calls.Clear();
            EngineLoop.RunFrame();
            // Each manager gets the real time that passed since the last frame.
            Assert.Equal(new[] { "first 0.033" }, s_Calls);

            master.AddManager<SecondManager>("second");
            s_Calls.Clear();
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "first 0.033", "second 0.033" }, s_Calls);

            s_Calls.Clear();
            Assert.True(master.RemoveManager("first"));
            Assert.False(master.RemoveManager("first"));
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "first removed", "second 0.033" }, s_Calls);
            // With FirstManager removed, Get<FirstManager> finds SecondManager, which derives from
            // it.
            Assert.Same(master.Get<SecondManager>(), master.Get<FirstManager>());

            EngineLoop.Reset();
            FreshMasterManager.Forget();
        }
    }
}
