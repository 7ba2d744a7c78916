/// <summary>
/// A tourist pier whose allowed ship size mask is MEDIUM.
/// </summary>
public class CEntityTouristPierMedium : CEntityTouristPier
{
	public CEntityTouristPierMedium()
	{
		base.allowedShipSizeMask = CRTypes.EShipSize.MEDIUM;
	}
}
