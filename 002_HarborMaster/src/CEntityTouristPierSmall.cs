/// <summary>
/// A tourist pier whose allowed ship size mask is SMALL.
/// </summary>
public class CEntityTouristPierSmall : CEntityTouristPier
{
	public CEntityTouristPierSmall()
	{
		base.allowedShipSizeMask = CRTypes.EShipSize.SMALL;
	}
}
