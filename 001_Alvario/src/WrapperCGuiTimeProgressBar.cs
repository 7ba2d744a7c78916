using UnityEngine;
using MelveLio;
using PRGCommonUnityBase;

/// <summary>
/// Adds nothing; progress and timing logic are inherited from the base.
/// </summary>
public class WrapperCGuiTimeProgressBar : CGuiTimeProgressBar
{
}
