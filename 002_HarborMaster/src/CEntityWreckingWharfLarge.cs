/// <summary>
/// A wrecking wharf whose allowed ship size mask is LARGE.
/// </summary>
public class CEntityWreckingWharfLarge : CEntityWreckingWharf
{
	public CEntityWreckingWharfLarge()
	{
		base.allowedShipSizeMask = CRTypes.EShipSize.LARGE;
	}
}
