/// <summary>
/// A tourist pier whose allowed ship size mask is LARGE.
/// </summary>
public class CEntityTouristPierLarge : CEntityTouristPier
{
	public CEntityTouristPierLarge()
	{
		base.allowedShipSizeMask = CRTypes.EShipSize.LARGE;
	}
}
