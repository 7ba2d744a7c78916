/// <summary>
/// Button for a product entry, created by CGuiCreator.CreateGuiProductButton.
/// </summary>
public class CGuiProductButton : CGuiButton
{
}
