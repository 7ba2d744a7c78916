using MelveLio;
using ClickerCruise;
using ClickerCruise.Common;
using ClickerCruise.Manager;
using PRGCommonUnityBase;

/// <summary>
/// Declares no members; behaviour and serialized fields all come from the base.
/// </summary>
public class WrapperCBuildingInfoComponentRepair : CBuildingInfoComponentRepair
{
}
