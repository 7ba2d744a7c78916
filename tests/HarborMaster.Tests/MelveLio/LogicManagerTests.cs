/*
 * Tests of the logic manager's lifecycle on engine frames. Added logics are queued, then started
 * and updated. An exclusive logic pauses those before it. Removal waits for a frame, and for a GUI
 * logic it also waits until the logic's screen has attached. A listener records each ADD, START
 * and END that the manager reports, so the order of these events can be checked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class LogicManagerTests : MelveLioTest
    {
        /// <summary>
        /// Counts its OnUpdate calls so a test can tell which logics ran on a frame.
        /// </summary>
        public class RecordingLogic : CLogic
        {
            public int Updates;
            public override void OnUpdate() { Updates++; }
        }
        public class PopupLogic : RecordingLogic { }

        [Fact]
        public void LogicsAreAddedStartedUpdatedPausedAndRemovedWithTheirChildren()
        {
            CLogicManager manager = AddManager<CLogicManager>();
            List<string> told = new List<string>();
            manager.AddListener((logic, action) => told.Add(logic.GetType().Name + " " + action));

            RecordingLogic main = manager.AddLogic<RecordingLogic>();
            Assert.Equal(0, manager.NumLogics);             // queued until the next update
            EngineLoop.RunFrame();
            Assert.True(main.m_bStarted);
            Assert.Equal(1, main.Updates);

            PopupLogic popup = manager.AddLogicExclusive<PopupLogic>();
            // Over three frames the popup's count rises by three, while main stays at the one
            // update from the earlier frame.
            EngineLoop.RunFrames(3);
            Assert.Equal(1, main.Updates);                  // paused while the exclusive logic runs
            Assert.Equal(3, popup.Updates);

            manager.RemoveLogic(main);                      // ends the logic and every one after it
            EngineLoop.RunFrame();
            Assert.Equal(0, manager.NumLogics);
            // The popup ends before main, so the later logic is ended first even though the
            // removal was asked for main.
            Assert.Equal(new[] { "RecordingLogic ADD", "RecordingLogic START", "PopupLogic ADD", "PopupLogic START",
                                 "PopupLogic END", "RecordingLogic END" }, told);
        }

        [Fact]
        public void AGuiLogicIsRemovedOnlyOnceItsScreenHasAttached()
        {
            CLogicManager manager = AddManager<CLogicManager>();
            CLogicGui gui = manager.AddLogic<CLogicGui>();
            EngineLoop.RunFrame();

            manager.RemoveLogic(gui);
            EngineLoop.RunFrames(2);
            // There is still one logic after two frames, because the removal stays pending while
            // the screen flag is false.
            Assert.Equal(1, manager.NumLogics);             // the command waits

            gui.m_bScreenInit = true;                       // what its screen's Start sets
            EngineLoop.RunFrame();
            Assert.Equal(0, manager.NumLogics);
        }
    }
}
