/// <summary>
/// The storage for ore; its harbour values raise the ore cap.
/// </summary>
public class CEntityStorageOre : CEntityStorage
{
}
