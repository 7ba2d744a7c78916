using MelveLio;
using ClickerCruise;
using ClickerCruise.Common;
using ClickerCruise.Manager;

/// <summary>
/// Empty subclass; all logic is inherited from the base class.
/// </summary>
public class WrapperCBuildingInfoComponentUpgrade : CBuildingInfoComponentUpgrade
{
}
