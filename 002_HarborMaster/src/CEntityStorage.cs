/// <summary>
/// Reports whether a factory type id is one of the four storage building types: wood, oil, coal or
/// ore.
/// </summary>
public class CEntityStorage : CEntityBuilding
{
    public static bool IsStorageBuildingType(int _typeId)
    {
        return _typeId == CEntityFactory.GetTypeId(typeof(CEntityStorageWood))
            || _typeId == CEntityFactory.GetTypeId(typeof(CEntityStorageOil))
            || _typeId == CEntityFactory.GetTypeId(typeof(CEntityStorageCoal))
            || _typeId == CEntityFactory.GetTypeId(typeof(CEntityStorageOre));
    }
}
