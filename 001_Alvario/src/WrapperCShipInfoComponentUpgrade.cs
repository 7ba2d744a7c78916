using UnityEngine;
using MelveLio;
using ClickerCruise;
using ClickerCruise.Manager;

/// <summary>
/// Declares nothing; upgrade behaviour is inherited unchanged.
/// </summary>
public class WrapperCShipInfoComponentUpgrade : CShipInfoComponentUpgrade
{
}
