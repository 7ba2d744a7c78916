using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class CameraTests : MelveLioTest
    {
        [Fact]
        public void SmoothCameraKeepsOrthoSizeAndPositionInsideItsArena()
        {
            AddManager<CInputManager>();
            CCamera2DSmooth camera = CCamera2DSmooth.Instance;

            // Arena 2000x1000 on a 4:3 screen: the view may be at most 500 high (half the arena),
            // and the camera's centre then stays 666.7..1333.3 across and at 500 up.
            camera.Activate(new Vector2(0, 0), new Vector2(2000, 1000), CameraType.Vertical, 5000);
            Assert.Equal(500f, camera.OrthoSize);
            Assert.Equal(new Vector2(1333.3333f, 500f), camera.SetCameraPosition(new Vector2(9000, -9000), true));

            // Zoomed in to the smallest size (100), the centre may go to 1866.7, 900; the camera
            // eases there and then back out of the 10-unit border band.
            Assert.Equal(100f, camera.SetCameraOrthoSize(1));
            EngineLoop.RunFrames(60);
            Assert.Equal(100f, camera.OrthoSize);
            Assert.Equal(new Vector2(1866.6666f, 900f), camera.SetCameraPosition(new Vector2(9000, 9000)));
            EngineLoop.RunFrames(90);
            Assert.Equal(1856.67f, camera.Position.x, 1);
            Assert.Equal(890f, camera.Position.y, 1);
        }
    }
}
