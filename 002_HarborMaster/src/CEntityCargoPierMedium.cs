/// <summary>
/// Cargo pier whose allowed ship size mask admits only medium ships.
/// </summary>
public class CEntityCargoPierMedium : CEntityCargoPier
{
	public CEntityCargoPierMedium()
	{
		allowedShipSizeMask = CRTypes.EShipSize.MEDIUM;
	}
}
