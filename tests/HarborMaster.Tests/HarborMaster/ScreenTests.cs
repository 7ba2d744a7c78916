using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The screens the menus open (issue 9). Engine scenes are not written, so a screen's own
    /// elements are missing; the tests follow the logics the buttons add and their rules.
    /// </summary>
    public class ScreenTests : GameServiceTestBase
    {
        /// <summary>
        /// The logic once it runs, marked as its scene's screen would mark it on attaching.
        /// </summary>
        internal static T Opened<T>() where T : CLogic
        {
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<T>() != null, 30));
            T logic = CLogicManager.Instance.GetLogic<T>();
            logic.m_bScreenInit = true;
            return logic;
        }

        /// <summary>
        /// Closes the screens while the managers their OnEnd uses still run; a logic still waiting
        /// for its screen would hold back the removal.
        /// </summary>
        internal static void CloseScreens()
        {
            if (CLogicManager.Instance != null)
            {
                CLogicQueueManager.Instance.ClearQueue();
                CLogicManager.Instance.RemoveAllLogics();
                for (int i = 0; i < 5 && CLogicManager.Instance.NumLogics > 0; i++)
                {
                    foreach (CLogic logic in CLogicManager.Instance.LogicList) logic.m_bScreenInit = true;
                    EngineLoop.RunFrame();
                }
            }
        }

        public override void Dispose()
        {
            CloseScreens();
            base.Dispose();
        }

        [Fact]
        public void BoughtItemsDialogSendsThePlayerToTheInventoryObjectsTab()
        {
            StartManagers();
            InventoryMenuParams.SelectedTab = "Collection";
            CLogicManager.Instance.AddLogicExclusive<CBoughtItemsDialog>(new CBoughtItemsDialogParams());
            CBoughtItemsDialog dialog = Opened<CBoughtItemsDialog>();

            dialog.OnGuiButtonReleased(null, "btnOpenInventory");
            Opened<InventoryMenu>();
            Assert.Null(CLogicManager.Instance.GetLogic<CBoughtItemsDialog>());
            Assert.Equal("Objects", InventoryMenuParams.SelectedTab);
        }
    }
}
