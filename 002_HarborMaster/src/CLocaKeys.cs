/// <summary>
/// Loca text ids of the achievement collect button. The original ids are not known; these sit in a
/// range no other text uses.
/// </summary>
public enum CLocaKeys
{
	ACHIEVEMENTS_COLLECT = 21400,
	ACHIEVEMENTS_COLLECTED = 21401,
}
