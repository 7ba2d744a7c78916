/// <summary>
/// A decoration: a building that only adds harbour values (for example the tourists factor).
/// </summary>
public class CEntityDecoration : CEntityBuilding
{
}
