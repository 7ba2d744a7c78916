/// <summary>
/// Abstract pier base whose init and update only forward to the dockable-building base.
/// </summary>
public abstract class CEntityPierBase : CEntityDockableBuilding
{
    protected override void OnInit()
    {
        base.OnInit();
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
    }
}
