using MelveLio;
using ClickerCruise;
using ClickerCruise.Common;
using PRGCommonUnityBase;

/// <summary>
/// Declares nothing of its own; edit the base class to change behaviour.
/// </summary>
public class WrapperCBuildingInfoComponentNavigation : CBuildingInfoComponentNavigation
{
}
