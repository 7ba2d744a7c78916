using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The start (issue 13): CRGameInit on a GameObject, as the first scene holds it, on the engine stand-in.
    /// </summary>
    public class StartTests : GameServiceTestBase
    {
        public override void Dispose()
        {
            Application.RegisterLogCallback(null);
            // Logics whose scenes are not written never get their screen, and removing them waits for it.
            if (CLogicManager.Instance != null)
            {
                foreach (CLogic logic in CLogicManager.Instance.LogicList) logic.m_bScreenInit = true;
            }
            base.Dispose();
        }

        [Fact]
        public void FirstFramesBringTheManagersUpAndStartTheLoadup()
        {
            PlayerPrefs.DeleteKey(CLoginDataManager.PLAYERPREFS_KEY_LAST_LOGIN);

            new GameObject("GameInit").AddComponent<CRGameInit>();
            Assert.NotNull(CLoadupManager.Instance); // the last manager StartManager adds

            // The LoadingScreen scene is not written: its screen with the two bar elements is given
            // here once the scene is loaded, as the scene holds it.
            Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "LoadingScreen", 5));
            GameObject screen = new GameObject("LoadingScreen");
            screen.AddComponent<CGuiScreen>();
            foreach (string name in new[] { "ProgressBarBG", "ProgressBar" })
            {
                GameObject element = new GameObject(name);
                element.transform.parent = screen.transform;
                element.AddComponent<CGuiImageSliced>();
            }

            // The loading screen starts, BeginLoadup loads Buildings/Ships, takes the params and, with
            // no last login, opens the title screen.
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CTitleScreen>() != null, 10));
        }
    }
}
