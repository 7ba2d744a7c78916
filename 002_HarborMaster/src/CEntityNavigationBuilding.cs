/// <summary>
/// A navigation building: raises the harbour's ship speed factor through its harbour values.
/// </summary>
public class CEntityNavigationBuilding : CEntityBuilding
{
}
