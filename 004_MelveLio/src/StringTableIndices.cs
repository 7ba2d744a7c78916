/// <summary>
/// Ids of the download texts in the localisation table (CDralaviaLocaManager.Get). The table these
/// ids were generated from is not in the repository, so the values here are placeholders; an id
/// missing from the loaded table reads as "###(id)".
/// </summary>
public static class StringTableIndices
{
	public const int LOCID_LOCDISPLAY_SPECIFIER_ID = 1;
	public const int LOCID_LOADING_INIT = 2;
	public const int LOCID_LOADING_CHECK = 3;
	public const int LOCID_LOADING_CHECK_PERCENTAGE = 4;
	public const int LOCID_LOADING_DOWNLOAD = 5;
	public const int LOCID_LOADING_UNPACK = 6;
	public const int LOCID_LOADING_FINISH = 7;
	public const int LOCID_LOADING_FINISH_BLACKENVIRONMENT = 8;
	public const int LOCID_LOADING_BLACKENVIRONMENT = 9;
	public const int LOCID_LOADING_FINISH_NO_DOWNLOAD = 10;
	public const int LOCID_WARNING_OUTOFDISKSPACE_GUI = 11;
}
