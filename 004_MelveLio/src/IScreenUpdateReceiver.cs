/// <summary>
/// Called by a CGuiElement after its children in each screen update.
/// </summary>
public interface IScreenUpdateReceiver
{
	void ScreenUpdate();
}
