/// <summary>
/// The tutorial's button lock: the names of the GUI buttons that stay usable while a tutorial step
/// locks the GUI (CQuestTutorialWaitForBuildingRemoved.ButtonAllowed). The scenes that name them are
/// engine assets and are not written here, so the list is empty.
/// </summary>
public class CQuestTutorialButtonNode
{
	public static string[] AlwaysAllowedButtons = new string[0];
}
