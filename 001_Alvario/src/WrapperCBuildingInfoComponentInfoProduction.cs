using MelveLio;
using ClickerCruise;
using ClickerCruise.Common;
using ClickerCruise.Manager;
using PRGCommonUnityBase;

/// <summary>
/// Empty subclass; the component's behaviour lives entirely in the base class.
/// </summary>
public class WrapperCBuildingInfoComponentInfoProduction : CBuildingInfoComponentInfoProduction
{
}
