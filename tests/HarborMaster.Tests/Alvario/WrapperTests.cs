/*
 * Checks that a WrapperCGuiFriendsList component added to a game object is the same instance
 * returned when the object is asked for CGuiFriendsList or CGuiElement.
 */
using MelveLio;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.Alvario
{
    public class WrapperTests
    {
        [Fact]
        public void WrapperComponentIsFoundAsTheClassItWraps()
        {
            EngineLoop.Reset();
            GameObject list = new GameObject("FriendsList");
            WrapperCGuiFriendsList wrapper = list.AddComponent<WrapperCGuiFriendsList>();

            Assert.Same(wrapper, list.GetComponent<CGuiFriendsList>());
            Assert.Same(wrapper, list.GetComponent<CGuiElement>());
            EngineLoop.Reset();
        }
    }
}
