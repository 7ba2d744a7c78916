/*
 * Tests that drive the input manager through engine-loop frames with simulated buttons, touches
 * and mouse position, then check the click and scroll state it reports after each frame.
 */
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class InputManagerTests : MelveLioTest
    {
        [Fact]
        public void AMousePressBecomesClickDownClickAndClickUp()
        {
            CInputManager input = AddManager<CInputManager>();
            Input.s_Buttons.Add("Fire1");
            // The press is seen only once a frame runs, because the manager reads input during the
            // frame update.
            EngineLoop.RunFrame();
            Assert.True(input.InputClickDown && input.InputClick);
            EngineLoop.RunFrame();
            Assert.True(!input.InputClickDown && input.InputClick);
            Input.s_Buttons.Remove("Fire1");
            // The release and the next frame should raise the up edge in the same frame that the
            // held flag clears.
            EngineLoop.RunFrame();
            Assert.True(input.InputClickUp && !input.InputClick);
        }

        [Fact]
        public void AOneFingerDragScrollsByTheNormalisedDistance()
        {
            CInputManager input = AddManager<CInputManager>();
            AddManager<CGuiManager>();
            input.EnableScrolling = true;
            Input.s_Touches.Add(new Touch { phase = TouchPhase.Began });
            Input.mousePosition = new Vector3(512, 384, 0);
            Input.s_Buttons.Add("Fire1");
            EngineLoop.RunFrame();
            Input.mousePosition = new Vector3(768, 192, 0);
            EngineLoop.RunFrame();
            Assert.True(input.ActivatedScrolling);
            // The mouse moved by (256, -192), and the expected (0.25, -0.25) is that delta divided
            // by 1024 and by 768.
            Assert.Equal(new Vector2(0.25f, -0.25f), input.CurrentScrollDeltaPosition);

            // While scrolling, a click is not reported when clicks and scrolling exclude each other.
            input.ExclusiveClickOrScrolling = true;
            EngineLoop.RunFrame();
            Assert.False(input.InputClick);
        }
    }
}
