using UnityEngine;
using MelveLio;
using ClickerCruise.Manager;
using ClickerCruise;

/// <summary>
/// Adds no members; everything shown on screen comes from the base class.
/// </summary>
public class WrapperCGuiFriendsElement : CGuiFriendsElement
{
}
