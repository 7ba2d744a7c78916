/// <summary>
/// Receives the GUI events that a CGuiCallbackReceiver forwards, usually the CLogicGui owning the
/// screen.
/// </summary>
public interface IGuiCallbackReceiver
{
	void OnGuiEvent(string _EventName, bool _bEventBegin);

	void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier);
}
