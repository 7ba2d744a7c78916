/// <summary>
/// How CProgressBar maps its UVs to the progress.
/// </summary>
public enum EUVMode
{
	STRETCH,
	EXTEND,
	VERTICAL_STRETCH,
	GROW_AUTODETECT,
	GROW_LEFT_TO_RIGHT,
	GROW_TOP_TO_BOTTOM
}
