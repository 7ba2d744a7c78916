/// <summary>
/// The storage for oil; its harbour values raise the oil cap.
/// </summary>
public class CEntityStorageOil : CEntityStorage
{
}
