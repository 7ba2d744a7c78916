/// <summary>
/// The tutorial's button lock: the GUI buttons that stay usable while a tutorial step locks the GUI
/// (CQuestTutorialWaitForBuildingRemoved.ButtonAllowed), so that a dialog can still be closed: the
/// dialog's buttons that CDialog looks up.
/// </summary>
public class CQuestTutorialButtonNode
{
	public static string[] AlwaysAllowedButtons = new string[] { "GuiButton_Ok", "GuiButton_CloseBg" };
}
