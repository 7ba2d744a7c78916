/// <summary>
/// A resource producer owned by a building. Pressing the overhead button with id
/// buildingReadyForProduction opens that building's info menu. Collectable resources always use an
/// efficiency of 1, and every other type keeps the base efficiency passed in.
/// </summary>
public class CBuildingResourceProducer : CResourceProducer
{
    public CEntityBuilding building
    {
        get { return m_Owner as CEntityBuilding; }
    }

    protected override void OnInit()
    {
        base.OnInit();
    }

    public override void OnEntityOverheadButtonPressed(string _buttonId)
    {
        base.OnEntityOverheadButtonPressed(_buttonId);
        
        if (_buttonId == "buildingReadyForProduction")
            building.ShowBuildingInfoMenu();     
    }

    public override float GetEffectiveEfficiency(CRTypes.EResourceType _type, float _baseEfficiency)
    {
        switch (_type)
        {
            case CRTypes.EResourceType.COLLECTABLE:
                return 1f;
            
        }
       
        return _baseEfficiency;
    }
}
