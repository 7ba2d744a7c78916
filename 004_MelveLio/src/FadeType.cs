/// <summary>
/// Fade state of a CCategorizedAudio.
/// </summary>
public enum FadeType
{
	NONE,
	IN,
	OUT
}
