using MelveLio;
using ClickerCruise.Manager;
using PRGCommonUnityBase;

/// <summary>
/// Empty subclass; button behaviour is entirely inherited.
/// </summary>
public class WrapperCQuestButton : CQuestButton
{
}
