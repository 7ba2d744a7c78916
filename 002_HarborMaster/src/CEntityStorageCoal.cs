/// <summary>
/// The storage for coal; its harbour values raise the coal cap.
/// </summary>
public class CEntityStorageCoal : CEntityStorage
{
}
