using MelveLio;
using ClickerCruise.Manager;

/// <summary>
/// Adds no members; the shop list logic lives in the base class.
/// </summary>
public class WrapperCRShopList : CRShopList
{
}
