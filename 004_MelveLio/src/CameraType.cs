/// <summary>
/// Scrolling mode of CCamera2D: horizontal, vertical, or free (RtsCam).
/// </summary>
public enum CameraType
{
	Horizontal,
	Vertical,
	RtsCam
}
