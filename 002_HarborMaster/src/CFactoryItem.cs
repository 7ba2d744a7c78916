/// <summary>
/// A base record with a type id, a uid that starts at -1, and a dirty flag.
/// </summary>
public class CFactoryItem
{
	public int typeId;
	public int uid = -1;
	public bool dirty;
}
