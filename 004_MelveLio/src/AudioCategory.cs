/// <summary>
/// Audio categories with their own volume and mute in CAudioManager; the values run from 0 and
/// index its arrays. Music is 0, the category ducked while a ducking sound plays.
/// </summary>
public enum AudioCategory
{
	eMusic,
	eFx,
	eAmbient
}
