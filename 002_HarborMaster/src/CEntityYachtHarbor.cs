/// <summary>
/// Blocks clicking and selecting while the building is upgrading or under construction; otherwise
/// both are allowed.
/// </summary>
internal class CEntityYachtHarbor : CEntityBuilding
{
	public override bool IsCurrentlyClickable ()
	{
		if (this.IsUpgrading ()) {
			return false;
		} 
		return !base.IsDuringConstruction ();
	}

	public override bool IsCurrentlySelectable ()
	{		
		if (this.IsUpgrading ()) {
			return false;
		} 
		return !base.IsDuringConstruction ();
	}
}
