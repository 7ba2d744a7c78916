using MelveLio;
using ClickerCruise;
using PRGCommonUnityBase;

/// <summary>
/// Declares no members; the base class supplies all behaviour.
/// </summary>
public class WrapperCBuildingInfoComponentWrecking : CBuildingInfoComponentWrecking
{
}
