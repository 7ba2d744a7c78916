/// <summary>
/// How CProgressBar moves its vertices with the progress.
/// </summary>
public enum EVertMode
{
	FROM_TOP,
	CENTERED,
	HORIZONTAL_STRETCH,
	GROW_LEFT_TO_RIGHT,
	GROW_RIGHT_TO_LEFT,
	GROW_BOTTOM_TO_TOP
}
