using UnityEngine;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// What the tests that open screens share (their jobs: MainMenuJobsTests and the other job tests).
    /// </summary>
    internal static class ScreenTests
    {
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
    }
}
