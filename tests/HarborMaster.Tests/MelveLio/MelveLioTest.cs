using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    /// <summary>
    /// A fresh engine world for one test, as the start would set it up: the master manager's
    /// updater object drives the managers a test adds, and Resources read MelveLio/Assets (copied
    /// to the output). Afterwards the managers are removed and the world is reset.
    /// </summary>
    public abstract class MelveLioTest : IDisposable
    {
        readonly string m_PreviousRoot = Resources.RootPath;

        protected MelveLioTest()
        {
            EngineLoop.Reset();
            ClearInput();
            Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "MelveLio", "Assets");
            CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
            if (UnityEngine.Object.FindObjectOfType<CDralaviaMasterManagerUpdater>() == null)
            {
                new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
            }
        }

        static void ClearInput()
        {
            Input.s_Buttons.Clear();
            Input.s_Touches.Clear();
            Input.mousePosition = Vector3.zero;
        }

        protected static T AddManager<T>() where T : CDralaviaManagerBase, new()
        {
            return CDralaviaMasterManager.Instance.AddManager<T>(typeof(T).Name);
        }

        /// <summary>
        /// Adds a GUI logic and runs frames until its scene has loaded and the logic has started.
        /// </summary>
        protected static T StartGuiLogic<T>() where T : CLogicGui, new()
        {
            T logic = CLogicManager.Instance.AddLogic<T>();
            Assert.True(EngineLoop.RunUntil(() => logic.m_bStarted, 10));
            return logic;
        }

        /// <summary>
        /// What a GUI scene holds: a screen (camera, root element) with one element type under
        /// its root. Built after the logic's level has loaded, as the scene's objects would be.
        /// </summary>
        protected static T BuildScreenWith<T>(out GameObject _Screen) where T : CGuiElement
        {
            _Screen = CGuiCreator.CreateGuiScreen(null);
            GameObject element = new GameObject(typeof(T).Name);
            element.transform.parent = CUnityUtils.FindGameObject(_Screen, "GuiNull").transform;
            element.transform.localPosition = Vector3.zero;
            return element.AddComponent<T>();
        }

        public virtual void Dispose()
        {
            // A logic still waiting for its screen would hold back the manager's final removal.
            if (CLogicManager.Instance != null)
            {
                foreach (CLogic logic in CLogicManager.Instance.LogicList)
                {
                    logic.m_bScreenInit = true;
                }
            }
            CDralaviaMasterManager.Instance.DestroyAllManagers();
            CGuiButton.ButtonFilter = null;
            EngineLoop.Reset();
            ClearInput();
            Resources.RootPath = m_PreviousRoot;
        }
    }
}
