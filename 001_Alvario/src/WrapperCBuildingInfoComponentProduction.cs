using MelveLio;
using ClickerCruise;
using ClickerCruise.Common;
using ClickerCruise.Manager;
using PRGCommonUnityBase;

/// <summary>
/// Empty subclass; every member is inherited unchanged from the base.
/// </summary>
public class WrapperCBuildingInfoComponentProduction : CBuildingInfoComponentProduction
{
}
