/// <summary>
/// Cargo pier whose allowed ship size mask admits only large ships.
/// </summary>
public class CEntityCargoPierLarge : CEntityCargoPier
{
	public CEntityCargoPierLarge()
	{
		allowedShipSizeMask = CRTypes.EShipSize.LARGE;
	}
}
