/// <summary>
/// Loca text ids of the profile menu and its harbour name dialog. The original ids are not known;
/// these sit in a range no other text uses.
/// </summary>
public enum EnumLocaStrings
{
	ANONYMOUS = 21500,
	DIALOG_HARBOR_NAME_TITLE = 21501,
	DIALOG_HARBOR_NAME_ABOVE_TEXT = 21502,
	DIALOG_HARBOR_NAME_BELOW_TEXT = 21503,
	DIALOG_COMMON_BUTTON_OK_STANDARD = 21504,
}
