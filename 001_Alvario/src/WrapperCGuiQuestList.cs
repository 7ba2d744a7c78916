using UnityEngine;
using MelveLio;
using ClickerCruise.Manager;

/// <summary>
/// Declares nothing of its own; all quest-list logic is inherited.
/// </summary>
public class WrapperCGuiQuestList : CGuiQuestList
{
}
