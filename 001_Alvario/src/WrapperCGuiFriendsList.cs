using MelveLio;
using ClickerCruise.Manager;
using ClickerCruise;

/// <summary>
/// Empty subclass; list behaviour is entirely inherited.
/// </summary>
public class WrapperCGuiFriendsList : CGuiFriendsList
{
}
