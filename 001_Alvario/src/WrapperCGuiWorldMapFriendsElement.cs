using MelveLio;
using ClickerCruise;
using ClickerCruise.Common.Econ;
using ClickerCruise.External;
using ClickerCruise.Manager;

/// <summary>
/// Adds no members; all behaviour is inherited from the base.
/// </summary>
public class WrapperCGuiWorldMapFriendsElement : CGuiWorldMapFriendsElement
{
}
