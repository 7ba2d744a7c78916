/// <summary>
/// A wrecking wharf whose allowed ship size mask is SMALL.
/// </summary>
public class CEntityWreckingWharfSmall : CEntityWreckingWharf
{
	public CEntityWreckingWharfSmall()
	{
		base.allowedShipSizeMask = CRTypes.EShipSize.SMALL;
	}
}
