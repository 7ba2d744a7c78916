/// <summary>
/// Non-popup screen logic that starts hidden. SetVisible switches rendering and input together on
/// its first GUI screen, and the "BtnTravelBack" event returns the game to the player's own harbor.
/// </summary>
public class CForeignHarborGUI : CGuiLogicBase {

	public CForeignHarborGUI () {
		this.Scene = "ForeignHarborGUI";
		this.IsPopup = false;
	}

	public override void OnStart ()
	{
		base.OnStart ();
		this.SetVisible (false);
	}

	public override void OnEnd ()
	{
		base.OnEnd ();
	}

    public void SetVisible(bool _bVisible)
    {
        this.GuiScreens[0].RenderActive(_bVisible);
        this.GuiScreens[0].Enabled(_bVisible);
    }

	public override void OnUpdate ()
	{
		base.OnUpdate ();
	}

	public override void OnGuiButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased (_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnTravelBack") {
			CGameLogic.currentInstance.ReturnToOwnHarbor ();
		}
	}
}
