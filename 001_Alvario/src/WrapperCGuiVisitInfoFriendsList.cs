using MelveLio;
using ClickerCruise.Manager;
using ClickerCruise;

/// <summary>
/// Empty subclass; everything comes from the inherited list class.
/// </summary>
public class WrapperCGuiVisitInfoFriendsList : CGuiVisitInfoFriendsList
{
}
