/// <summary>
/// Title screen controller that sends two button events to two login paths. The anonymous path
/// makes sure a device id exists, records an anonymous last login, logs out of the Sollafen manager
/// and asks the loadup manager for the service location. The portal path opens a login dialog
/// filled from the saved credentials. When login is pressed in that dialog, the entered data is
/// saved and the loadup manager starts the portal login.
/// </summary>
public class CTitleScreen : CGuiLogicBase
{
	public	CTitleScreen()
	{
		Scene = "TitleScreen";
		IsPopup = false;
	}


	public override void OnStart()
	{
		base.OnStart();

        // hide loading screen because usually this controller start is long
        CRLoadingScreen.currentInstance.Hide();
	}


	public override void OnEnd()
	{
		base.OnEnd();
	}


	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);


		// Identifiers other than these two get only the base handling.
		if(_EventIdentifier == "BtnLogin")
		{
			PerformPortalLogin();
		}
		else if(_EventIdentifier == "BtnPlayAnon")
		{
			PerformAnonLogin();
		}
	}

    private void PerformAnonLogin()
    {
        CLoginDataManager.Instance.GetOrCreateDeviceId();
        CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.ANON;

        Dralavia.Plugins.Alvario.CSollafenManager.Instance.Logout();

        HarborMaster.CLoadupManager.Instance.PerformRequestServiceLocation();
    }

	private	void	PerformPortalLogin()
	{
        CPortalLoginDialogParams dialogParams = new CPortalLoginDialogParams();
		dialogParams.username = CLoginDataManager.Instance.portalUsername;
		dialogParams.allowStoreData = CLoginDataManager.Instance.storingLoginDataAllowed;
		
		// The saved password is filled in only when storing is allowed; otherwise the dialog
		// starts without one.
		if(CLoginDataManager.Instance.storingLoginDataAllowed)
		{
			dialogParams.password = CLoginDataManager.Instance.portalPassword;
		}
		
		dialogParams.delegateDialogResult += GetPortalLoginResult;
		CLogicManager.Instance.AddLogic<CPortalLoginDialog>(dialogParams);
	}


	private	void	GetPortalLoginResult(CPortalLoginDialogResult _Result)
	{
		if(_Result.loginPressed)
		{
			// A device id is fetched from the external interface only when none exists yet, so an
			// existing one is kept.
			if(!CLoginDataManager.Instance.HasDeviceId())
			{
				CLoginDataManager.Instance.deviceId = HarborMaster.CExternalInterfaceManager.Instance.GetUniqueDeviceIdentifier();
			}

			CLoginDataManager.Instance.storingLoginDataAllowed = _Result.allowStoreData;
			CLoginDataManager.Instance.portalUsername = _Result.username;
			CLoginDataManager.Instance.portalPassword = _Result.password;
			CLoginDataManager.Instance.StoreLoginDataIfAllowed();
            CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.NONE;
            
            HarborMaster.CLoadupManager.Instance.PerformPortalLogin();
		}
		else
		{
			// On cancel, an unticked store option still revokes permission, but a ticked one
			// grants nothing.
			if(!_Result.allowStoreData)
            {
                CLoginDataManager.Instance.storingLoginDataAllowed = false;
            }
		}
	}
}
