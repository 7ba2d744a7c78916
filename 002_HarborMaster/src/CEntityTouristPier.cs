/// <summary>
/// Limits the pier's allowed ship type mask to tourist ships; subclasses set the size.
/// </summary>
public abstract class CEntityTouristPier : CEntityPierBase
{
	public CEntityTouristPier()
	{
		base.allowedShipTypeMask = CRTypes.EShipType.TOURIST;
	}
}
