/// <summary>
/// Cargo pier whose allowed ship size mask admits only small ships.
/// </summary>
public class CEntityCargoPierSmall : CEntityCargoPier
{
	public CEntityCargoPierSmall()
	{
		allowedShipSizeMask = CRTypes.EShipSize.SMALL;
	}
}
