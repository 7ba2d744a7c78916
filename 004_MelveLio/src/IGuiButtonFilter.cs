/// <summary>
/// Global filter set on CGuiButton.ButtonFilter; a button may only change to a state the filter
/// allows.
/// </summary>
public interface IGuiButtonFilter
{
	bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState _eState);
}
