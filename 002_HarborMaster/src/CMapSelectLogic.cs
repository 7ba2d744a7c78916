using HarborMaster;

/// <summary>
/// The maps screen the main menu's BtnMaps opens (scene "MapSelect"). The harbour takes no input
/// while it is open; BtnClose or BtnBGClose closes it.
/// </summary>
public class CMapSelectLogic : CGuiLogicBase
{
	public CMapSelectLogic()
	{
		Scene = "MapSelect";
		IsPopup = false;
	}

	public override void OnStart()
	{
		base.OnStart();
		CEntityManager.Instance.LockInput();
	}

	public override void OnEnd()
	{
		base.OnEnd();
		if (CEntityManager.Instance != null)
		{
			CEntityManager.Instance.UnlockInput();
		}
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnBGClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
