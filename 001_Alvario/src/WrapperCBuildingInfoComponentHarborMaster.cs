using UnityEngine;
using MelveLio;
using ClickerCruise.Manager;
using PRGCommonUnityBase;

/// <summary>
/// Adds no members; all behaviour comes from the base class, so changes belong there.
/// </summary>
public class WrapperCBuildingInfoComponentHarborMaster : CBuildingInfoComponentHarborMaster
{
}
