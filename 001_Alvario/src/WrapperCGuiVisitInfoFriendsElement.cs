using UnityEngine;
using MelveLio;
using ClickerCruise.Manager;
using ClickerCruise;

/// <summary>
/// Declares no members; the base class supplies all behaviour.
/// </summary>
public class WrapperCGuiVisitInfoFriendsElement : CGuiVisitInfoFriendsElement
{
}
