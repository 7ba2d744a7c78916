/// <summary>
/// Told when a button's selection changes (CGuiButton.GroupCallback).
/// </summary>
public interface CGuiButtonGroupCallback
{
	void OnSelection(CGuiButton _Button, bool _bSelected);
}
