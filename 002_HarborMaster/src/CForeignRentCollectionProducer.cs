/// <summary>
/// A foreign-harbor producer whose ready-for-production button is the friend action button.
/// </summary>
public class CForeignRentCollectionProducer : CForeignHarborProducer 
{
	protected override void OnInit()
	{
		base.OnInit ();
		this.SetReadyForProductionButton ("friendAction", "OverheadUI/OverheadButtonFriendAction");
	}
}
