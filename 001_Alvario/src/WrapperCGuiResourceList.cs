using MelveLio;
using ClickerCruise.Manager;
using ClickerCruise;
using ClickerCruise.Common;

/// <summary>
/// Adds no members; behaviour comes from the base class unchanged.
/// </summary>
public class WrapperCGuiResourceList : CGuiResourceList
{
}
