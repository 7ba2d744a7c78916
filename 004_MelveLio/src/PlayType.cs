/// <summary>
/// How CAudioManager plays a sound; KeepCurrent leaves a sound's play type as it is.
/// </summary>
public enum PlayType
{
	Once,
	Loop,
	PlayMultipleTimes,
	KeepCurrent
}
