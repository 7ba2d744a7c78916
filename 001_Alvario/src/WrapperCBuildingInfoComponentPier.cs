using UnityEngine;
using MelveLio;
using ClickerCruise;
using ClickerCruise.Common;
using ClickerCruise.Manager;
using PRGCommonUnityBase;

/// <summary>
/// Adds no fields or methods; the inherited class defines everything.
/// </summary>
public class WrapperCBuildingInfoComponentPier : CBuildingInfoComponentPier
{
}
