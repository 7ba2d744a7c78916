namespace HarborMaster
{
	/// <summary>
	/// Loca text ids of the level-up dialog. The original ids are not known; these sit in a range
	/// no other text uses.
	/// </summary>
	public enum ELocaExtra
	{
		LevelUp = 11100,
		NewHarborTitle = 11101,
		LevelUpEntity = 11102,
	}
}
