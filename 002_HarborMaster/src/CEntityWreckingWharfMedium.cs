/// <summary>
/// A wrecking wharf whose allowed ship size mask is MEDIUM.
/// </summary>
public class CEntityWreckingWharfMedium : CEntityWreckingWharf
{
	public CEntityWreckingWharfMedium()
	{
		base.allowedShipSizeMask = CRTypes.EShipSize.MEDIUM;
	}
}
