
/// <summary>
/// Bundles a stationary entity with its target stage number, both set by the constructor.
/// </summary>
public class UpgradeStageParams : BuyParameters
{
    public CEntityStationary m_Entity;
    public int newStage;

    public UpgradeStageParams(CEntityStationary ent, int newStage)
    {
        m_Entity  = ent;
        this.newStage = newStage;
    }
}
