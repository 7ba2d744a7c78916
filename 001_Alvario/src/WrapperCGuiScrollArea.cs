using UnityEngine;
using MelveLio;
using ClickerCruise.Manager;
using ClickerCruise;

/// <summary>
/// Empty subclass; scrolling behaviour is defined in the base class.
/// </summary>
public class WrapperCGuiScrollArea : CGuiScrollArea
{
}
