/// <summary>
/// Power station building that returns the base efficiency unchanged for every harbor value.
/// </summary>
class CEntityPowerStation : CEntityBuilding
{
    public override float GetEffectiveEfficiency(CRTypes.EHarborValue _harborValue, float _baseEfficiency)
    {
        float lEffectiveEfficiency = _baseEfficiency;

        return lEffectiveEfficiency;
    }
}
