/// <summary>
/// The storage for wood; its harbour values raise the wood cap.
/// </summary>
public class CEntityStorageWood : CEntityStorage
{
}
