/*
 * Runs the login dialog. It prefills username and password from CPortalLoginDialogParams into one
 * shared text input with a masked password box, and sets a save-data checkbox from the params.
 * Login or Return checks that both fields are non-empty, builds a CPortalLoginDialogResult with
 * the credentials and checkbox state, removes the dialog, and calls the params callback when it
 * exists and is Valid. Cancel follows the same order with loginPressed false. The params must be
 * supplied before OnStart, which reads them.
 */
using UnityEngine;

using Dralavia.Plugins.Alvario;
using HarborMaster;

/// <summary>
/// Portal Login Dialog.
/// </summary>
public class CPortalLoginDialog : CGuiLogicBase
{

	#region Ui Elements

	//UI Elements

	private CGuiTextBox _UsernameInputTextBox;
	private CGuiTextBox _UserPasswordInputTextBox;
	private CGuiButton _SaveDataButton;
	private CGuiElement _SaveDataCheckElement;

	private CGuiTextInput _clTextInput;

	//Logic Params
	private CPortalLoginDialogParams _dialogParams;

	#endregion

	#region Unity Functions

	public CPortalLoginDialog ()
	{
		Scene = "Login_Dialog";
	}

	public override void OnParams (CLogicParams _Params)
	{
		// Params of any other type are ignored here, leaving the stored _dialogParams unchanged.
		CPortalLoginDialogParams dialogParams = _Params as CPortalLoginDialogParams;
		if (dialogParams != null) 
		{
			_dialogParams = dialogParams;
		}
		base.OnParams (_Params);
	}

	public override void OnStart ()
	{
		PopUp("dialogBG");
		base.OnStart ();

		CGuiTextBox TB_UserName = FindElement("TB_UserName") as CGuiTextBox;
		CGuiTextBox TB_UserPassword = FindElement("TB_UserPassword") as CGuiTextBox;
		CGuiTextBox TB_PWForgotten = FindElement("TB_PWforgotten") as CGuiTextBox;

		CGuiTextBox TB_SaveData = FindElement("TB_SaveData") as CGuiTextBox;
		// The save-data row is hidden, yet Btn_Box below is still read for both results.
		TB_SaveData.Enabled = false;
		TB_SaveData.RenderActive = false;
		
		
		// Set up the text input
		_UsernameInputTextBox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserName.gameObject, "TB_Input");
		_UserPasswordInputTextBox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserPassword.gameObject, "TB_Input");
		_UsernameInputTextBox.Text = string.Empty;
		_UserPasswordInputTextBox.Text = string.Empty;
		
		CGuiTextInputForm textInputName = new CGuiTextInputForm (_UsernameInputTextBox);
		_clTextInput = new CGuiTextInput (textInputName);
		
		CGuiTextInputForm textInputPassword = new CGuiTextInputForm (_UserPasswordInputTextBox);
		textInputPassword.m_bEnableSecretString = true; 
		_clTextInput.AddTextBox (textInputPassword);
		
		_clTextInput.SetInputText (_UsernameInputTextBox, _dialogParams.username);
		_clTextInput.SetInputText (_UserPasswordInputTextBox, _dialogParams.password);
		
		// Unlike the create-account dialog, the checkbox is found by FindElement on the whole
		// scene rather than under TB_SaveData.
		_SaveDataButton = FindElement ("Btn_Box") as CGuiButton;  
		_SaveDataCheckElement = CUnityUtils.FindScript<CGuiElement>(_SaveDataButton.gameObject, "Harken");
		_SaveDataButton.Selected = _dialogParams.allowStoreData;
		_SaveDataCheckElement.RenderActive = _dialogParams.allowStoreData;

	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		// _clTextInput stays null until OnStart has run, so updates before that only skip the
		// input step.
		if (_clTextInput != null) 
		{
			_clTextInput.Update ();
		}

		// Return takes the same path as the BtnLogin button.
		if (Input.GetKeyDown (KeyCode.Return))
		{
			OnLoginButtonPressed ();
		}
	}

	#endregion

	#region Button Press Handling
	
	public override void OnGuiButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased (_Button, _EventIdentifier);
		
		
		if(_EventIdentifier == "BtnLogin")
		{
			OnLoginButtonPressed();
		} 
		else if (_EventIdentifier == "BtnExit" || _EventIdentifier == "BtnBGClose")
		{
			OnExitPressed();
		}
		else if(_EventIdentifier == "Btn_UserName")
		{
			_clTextInput.ChangeInputObject(_UsernameInputTextBox);
		}
		else if(_EventIdentifier == "Btn_UserPassword")
		{
			_clTextInput.ChangeInputObject(_UserPasswordInputTextBox);
		}
		else if (_EventIdentifier == "BtnBox")
		{
			// The checkmark's visibility is kept equal to the button's Selected state.
			_SaveDataButton.Selected = !_SaveDataButton.Selected;
            _SaveDataCheckElement.RenderActive = _SaveDataButton.Selected;
		}
		else if(_EventIdentifier == "BtnPWforgotten")
		{
			// Opens the password-resend URL from the current CSollafenConfig.
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();
            CExternalInterfaceManager.Instance.OpenUrl(config.urlPasswordResend);
		}
	}

	private void OnExitPressed()
	{
		CDralaviaDebug.Log( "CPortalLoginDialog: Aborted.");

		CPortalLoginDialogResult result = new CPortalLoginDialogResult ();
		// Cancel still reports the current save-data choice alongside loginPressed false.
		result.allowStoreData = _SaveDataButton.Selected;
		result.loginPressed = false;
		Result = result;

		// Result is assigned before the dialog is removed, and the callback runs only after
		// removal.
		CLogicManager.Instance.RemoveLogic(this);

		if (_dialogParams.delegateDialogResult != null) 
		{
			if (_dialogParams.delegateDialogResult.Valid) 
			{
				_dialogParams.delegateDialogResult.Invoke((CPortalLoginDialogResult)Result);
			}
		}
	}

	private void OnLoginButtonPressed ()
	{
		CDralaviaDebug.Log( "CPortalLoginDialog: Login pressed.");

		// Guards against Return arriving before OnStart has created the text input.
		if(_clTextInput == null)
		{
			CDralaviaDebug.Log("text input objects invalid!");
			return;
		}

		string username = _clTextInput.GetInputText (_UsernameInputTextBox, true);
		string password = _clTextInput.GetInputText (_UserPasswordInputTextBox, true);

		// Empty fields only log and return with no on-screen message; unlike the create-account
		// dialog, spaces are not rejected here.
		if(string.IsNullOrEmpty(username))
		{
			CDralaviaDebug.Log("InputUsername missing!");
			return;
		}
		if(string.IsNullOrEmpty(password))
		{
			CDralaviaDebug.Log("InputPasswort missing!");
			return;
		}

		//send {username, password, bool_allowStoreData } back as result

		CPortalLoginDialogResult result = new CPortalLoginDialogResult ();
		result.allowStoreData = _SaveDataButton.Selected;
		result.loginPressed = true;
		result.username = username;
		result.password = password;
		Result = result;
		
		// Removal and callback happen only after both fields pass, in the same order as on cancel.
		CLogicManager.Instance.RemoveLogic(this);

		if (_dialogParams.delegateDialogResult != null) 
		{
			if (_dialogParams.delegateDialogResult.Valid) 
			{
				_dialogParams.delegateDialogResult.Invoke((CPortalLoginDialogResult)Result);
			}
		}
	}

	#endregion
}
