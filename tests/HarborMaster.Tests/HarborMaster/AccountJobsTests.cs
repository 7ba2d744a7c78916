using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The account's jobs (issue 18), entered from the program's start (HarbourTestBase): news, ship
    /// transfers between friends, the portal account and payment credit. Each test runs on devices
    /// of its own (UseDevice), so PlayerPrefs start empty.
    /// </summary>
    public class AccountJobsTests : HarbourTestBase
    {
        public AccountJobsTests()
        {
            UseDevice("player");
            MoreScenes["NewsDialog"] = new[] { "TB_smallDialogTitel:CGuiTextBox", "NewsImage:CGuiElement", "TB_Info:CGuiTextBox", "TB_Info_Big:CGuiTextBox",
                "ScrollArea_Small:CGuiScrollArea", "ScrollArea_Big:CGuiScrollArea", "BtnUp:CGuiButton", "BtnDown:CGuiButton",
                "BtnUp_Big:CGuiButton|m_EventIdentifier=BtnUp", "BtnDown_Big:CGuiButton|m_EventIdentifier=BtnDown",
                "GuiButton_CloseBg:CGuiButton|m_EventIdentifier=BtnBGClose", "BtnExit:CGuiButton" };
        }

        /// <summary>
        /// A news item as get_news.php holds it, running from an hour ago for a day.
        /// </summary>
        private static string News(int _id, string _frequency)
        {
            int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            return "{\"_id\":" + _id + ",\"begin\":{\"sec\":" + (now - 3600) + "},\"end\":{\"sec\":" + (now + 86400) + "},\"imagelink\":\"\",\"topic\":\"News " + _id
                + "\",\"message\":\"Harbour news " + _id + "\",\"frequency\":\"" + _frequency + "\"}";
        }

        /// <summary>
        /// The news dialogs shown one after another, each closed by its own button; their titles.
        /// </summary>
        private static string[] CloseNews()
        {
            var titles = new System.Collections.Generic.List<string>();
            while (EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CGuiLogicNews>() != null, 30))
            {
                CGuiLogicNews news = Started<CGuiLogicNews>();
                titles.Add(news.FindElement<CGuiTextBox>("TB_smallDialogTitel").Text);
                Press(news, "BtnExit");
                Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<CGuiLogicNews>() != news, 30));
            }
            return titles.ToArray();
        }

        [Fact]
        public void TwoNewsShowOnceTheHarbourIsUpAndAClosedOneStaysAwayWithinItsFrequency()
        {
            Server.AddNews(News(1, "Daily"));
            Server.AddNews(News(2, "Once"));
            StartHarbour(Save(800, 10, 100));
            Assert.Equal(new[] { "News 1", "News 2" }, CloseNews());

            Server.AddNews(News(3, "Weekly"));
            Restart();
            HarbourUp();
            Assert.Equal(new[] { "News 3" }, CloseNews());
        }
    }
}
