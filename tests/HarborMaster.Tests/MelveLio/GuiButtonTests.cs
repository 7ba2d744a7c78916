/*
 * Tests how mouse input reaches a button's screen logic. ShowMenu starts the input, GUI and logic
 * managers, starts MenuLogic, builds a screen with a centred button whose event is "Play", and
 * runs two frames until the screen is initialised. Input is faked by setting Input.mousePosition
 * and adding or removing "Fire1" in Input.s_Buttons, with one frame after each change. A press
 * then a release over the button reaches the logic as "pressed" and "released". A filter that
 * refuses the button leaves it normal with no events, and a release away from the button gives no
 * "released".
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class GuiButtonTests : MelveLioTest
    {
        public class MenuLogic : CLogicGui
        {
            /// <summary>
            /// Records every press and release in order of arrival, so the tests can compare the
            /// whole sequence.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            public MenuLogic() { Scene = "Menu"; }
            public override void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier) { Events.Add("pressed " + _EventIdentifier); }
            public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier) { Events.Add("released " + _EventIdentifier); }
        }

        class RefuseAll : IGuiButtonFilter
        {
            /// <summary>
            /// Refuses every button in every state.
            /// </summary>
            public bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState _eState) { return false; }
        }

        MenuLogic m_Logic;
        CGuiButton m_Button;

        /// <summary>The menu scene: a screen with a "Play" button at its centre, attached to the menu logic.</summary>
        void ShowMenu()
        {
            AddManager<CInputManager>();
            AddManager<CGuiManager>();
            AddManager<CLogicManager>();
            m_Logic = StartGuiLogic<MenuLogic>();
            GameObject screen;
            m_Button = BuildScreenWith<CGuiButton>(out screen);
            m_Button.EventIdentifier = "Play";
            // Two frames pass before the logic reports its screen as initialised.
            EngineLoop.RunFrames(2);
            Assert.True(m_Logic.m_bScreenInit);
        }

        void Click()
        {
            // Presses at the screen centre, where the button sits, for one frame, then releases
            // for one frame.
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Input.s_Buttons.Add("Fire1");
            EngineLoop.RunFrame();
            Input.s_Buttons.Remove("Fire1");
            EngineLoop.RunFrame();
        }

        [Fact]
        public void PressAndReleaseReachTheLogicOfTheButtonsScreen()
        {
            ShowMenu();
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Input.s_Buttons.Add("Fire1");
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "pressed Play" }, m_Logic.Events);
            // During the press the button itself is in the pressed state.
            Assert.Equal(CStateObjects.EState.STATE_PRESSED, m_Button.State);

            Input.s_Buttons.Remove("Fire1");
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "pressed Play", "released Play" }, m_Logic.Events);
        }

        [Fact]
        public void AButtonTheFilterRefusesStaysUnpressed()
        {
            ShowMenu();
            // The filter is set after the menu is shown, so only the click meets it.
            CGuiButton.ButtonFilter = new RefuseAll();
            Click();
            Assert.Empty(m_Logic.Events);
            Assert.Equal(CStateObjects.EState.STATE_NORMAL, m_Button.State);
        }

        [Fact]
        public void ReleasingAwayFromTheButtonIsNoClick()
        {
            ShowMenu();
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Input.s_Buttons.Add("Fire1");
            EngineLoop.RunFrame();
            // The release happens at the bottom-left corner, away from the centred button.
            Input.mousePosition = Vector3.zero;
            Input.s_Buttons.Remove("Fire1");
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "pressed Play" }, m_Logic.Events);
        }
    }
}
