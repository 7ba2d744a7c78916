/// <summary>
/// Building whose click and selection checks ignore resource production and block only during
/// upgrade or construction.
/// </summary>
internal class CEntityCollectorDecoration : CEntityBuilding 
{
	public override bool IsCurrentlyClickable()
	{
		return
			!IsUpgrading() &&
			!IsDuringConstruction()
			;
	}
	
	public override bool IsCurrentlySelectable()
	{
		return
			!IsUpgrading() &&
			!IsDuringConstruction()
			;
	}
}
