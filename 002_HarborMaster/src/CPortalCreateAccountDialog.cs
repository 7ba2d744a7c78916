/*
 * Runs the create-account dialog. It prefills username, email and password from the params, lets
 * the user edit them through one shared text input, and keeps two checkboxes: store data, which
 * starts from the params, and terms, which always starts unchecked. Pressing Login or Return
 * validates all three fields and shows a localized error under each one that fails. It then
 * requires the terms box to be ticked before building a CPortalCreateAccountDialogResult and
 * passing it to the params callback. OnParams must supply CPortalCreateAccountDialogParams before
 * OnStart, because OnStart and both result paths read _dialogParams. Cancel removes the dialog
 * from the logic manager before reporting, while a successful submit only sets Result and calls
 * the callback.
 */
using System;
using Dralavia.Plugins.Alvario;
using HarborMaster;
using UnityEngine;

public class CPortalCreateAccountDialog: CGuiLogicBase
{
	/// <summary>
	/// Static reference to the open dialog, assigned near the end of OnStart and set back to null
	/// in OnEnd; while no dialog is running it is null.
	/// </summary>
	public static CPortalCreateAccountDialog currentInstance;

	#region Ui Elements

	//UI Elements

	private CGuiTextBox _UsernameInputTextBox;
	private CGuiTextBox _UserPasswordInputTextBox;
	private CGuiTextBox _UserEmailInputTextBox;
	private CGuiTextBox _UsernameErrorTextbox;
	private CGuiTextBox _UserPasswordErrorTextbox;
	private CGuiTextBox _UserEmailErrorTextbox;
	private CGuiTextInput _clTextInput;
	private CGuiButton _SaveDataButton;
	private CGuiElement _SaveDataCheckElement;
	private CGuiButton _GTCButton;
	private CGuiElement _GTCCheckElement;

	/// <summary>
	/// Set only by OnParams and read by OnStart, OnExitPressed and OnLoginButtonPressed.
	/// </summary>
	private CPortalCreateAccountDialogParams _dialogParams;
	
	#endregion
	
	#region Unity Functions

	public CPortalCreateAccountDialog ()
	{
		Scene = "LoginCreateAccount_Dialog";
	}

	public override void OnParams (CLogicParams _Params)
	{
		// The `as` cast gives null for any other params type, in which case the previously stored
		// _dialogParams is kept and only the base class sees the new params.
		CPortalCreateAccountDialogParams dialogParams = _Params as CPortalCreateAccountDialogParams;
		if (dialogParams != null) 
		{
			_dialogParams = dialogParams;
		}
		base.OnParams (_Params);
	}

	public override void OnStart ()
	{
		PopUp("dialogBG");
		base.OnStart();
		
		CGuiTextBox TB_UserName = FindElement("TB_UserName") as CGuiTextBox;
		CGuiTextBox TB_UserPassword = FindElement("TB_UserPassword") as CGuiTextBox;
		
		CGuiTextBox TB_UserEmail = FindElement("TB_UserEmail") as CGuiTextBox;
		
		
		CGuiTextBox TB_SaveData = FindElement("TB_SaveData") as CGuiTextBox;
		// The save-data row is disabled and hidden, but its checkbox is still looked up and set
		// from the params below, so allowStoreData still reaches the result unchanged unless the
		// box is toggled by event.
		TB_SaveData.Enabled = false;
		TB_SaveData.RenderActive = false;
		
		
		CGuiTextBox TB_DataPrivacyStatement = FindElement("TB_GTC/DataPrivacyStatement") as CGuiTextBox;
		
		// Each labelled wrapper holds a child named "TB_Input" that shows the typed text; the
		// boxes are cleared before the input forms are built around them.
		_UsernameInputTextBox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserName.gameObject, "TB_Input");
		_UsernameInputTextBox.Text = string.Empty;
		_UserPasswordInputTextBox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserPassword.gameObject, "TB_Input");
		_UserPasswordInputTextBox.Text = string.Empty;
		_UserEmailInputTextBox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserEmail.gameObject, "TB_Input");
		_UserEmailInputTextBox.Text = string.Empty;

		_UsernameErrorTextbox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserName.gameObject, "Tb_Username_Error");
		_UserPasswordErrorTextbox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserPassword.gameObject, "Tb_Passwort_Error");
		_UserEmailErrorTextbox = CUnityUtils.FindScript<CGuiTextBox>(TB_UserEmail.gameObject, "Tb_EMail_Error");
		
		// All three forms share one CGuiTextInput, with the name form passed to its constructor;
		// email requests the email keyboard layout and password sets m_bEnableSecretString.
		CGuiTextInputForm textInputName = new CGuiTextInputForm (_UsernameInputTextBox);
		CGuiTextInputForm textInputEmail = new CGuiTextInputForm (_UserEmailInputTextBox);
		textInputEmail.m_KeyboardType = TouchScreenKeyboardType.EmailAddress;
		CGuiTextInputForm textInputPassword = new CGuiTextInputForm (_UserPasswordInputTextBox);
		textInputPassword.m_bEnableSecretString = true; 
		
		_clTextInput = new CGuiTextInput (textInputName);
		_clTextInput.AddTextBox (textInputEmail);
		_clTextInput.AddTextBox (textInputPassword);
		
		// Prefills come from the params, whose fields default to empty strings.
		_clTextInput.SetInputText (_UsernameInputTextBox, _dialogParams.username);
		_clTextInput.SetInputText (_UserEmailInputTextBox, _dialogParams.email);
		_clTextInput.SetInputText (_UserPasswordInputTextBox, _dialogParams.password);
		
		_SaveDataButton = CUnityUtils.FindScript<CGuiButton>(TB_SaveData.gameObject, "Btn_Box");  
		_SaveDataCheckElement = CUnityUtils.FindScript<CGuiElement>(_SaveDataButton.gameObject, "Harken");
		_SaveDataButton.Selected = _dialogParams.allowStoreData;
		_SaveDataCheckElement.RenderActive = _dialogParams.allowStoreData;
		
		// The terms checkbox is reset to unchecked on every start, independent of the params, so
		// the user must tick it each time the dialog opens.
		_GTCButton = CUnityUtils.FindScript<CGuiButton>(TB_DataPrivacyStatement.gameObject, "Btn_Box");  
		_GTCCheckElement = CUnityUtils.FindScript<CGuiElement>(_GTCButton.gameObject, "Harken");
		_GTCButton.Selected = false;
		_GTCCheckElement.RenderActive = false;
	 
		// Assigned only after every element lookup has succeeded, so code that finds
		// currentInstance non-null sees fully initialised fields.
		currentInstance = this;
		
		ClearErrorTexts();
	}

	public override void OnEnd ()
	{
		currentInstance = null;
		base.OnEnd ();
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		// The shared text input needs this per-frame call to process typing into the focused box.
		_clTextInput.Update ();

		// Return runs the same validation and submit path as the BtnLogin button.
		if (Input.GetKeyDown (KeyCode.Return))
		{
			OnLoginButtonPressed ();
		}
	}
	
	#endregion
	
	#region Error Display Functions

	public string UsernameError
	{
		get 
		{
			return _UsernameErrorTextbox.Text;
		}
		set 
		{
			// Both null and the literal text "null" clear the box; any other value, including an
			// empty string, is shown as given.
			if(value == null || value == "null")
			{
				_UsernameErrorTextbox.Text = string.Empty;
				return;
			}
	
			_UsernameErrorTextbox.Text = value;
		}
	}

	public string PasswordError
	{
		get 
		{
			return _UserPasswordErrorTextbox.Text;
		}
		set 
		{
			if(value == null || value == "null")
			{
				_UserPasswordErrorTextbox.Text = string.Empty;
				return;
			}

			_UserPasswordErrorTextbox.Text = value;
		}
	}

	public string MailError
	{
		get 
		{
			return _UserEmailErrorTextbox.Text;
		}
		set 
		{
			if(value == null || value == "null")
			{
				_UserEmailErrorTextbox.Text = string.Empty;
				return;
			}
			
			_UserEmailErrorTextbox.Text = value;
		}
	}

	/// <summary>
	/// Passing string.Empty takes the ordinary branch of each setter and blanks all three error
	/// boxes.
	/// </summary>
	public void ClearErrorTexts()
	{
		UsernameError = string.Empty;
		PasswordError = string.Empty;
		MailError = string.Empty;
	}

	#endregion
	
	#region Button Press Handling

	public override void OnGuiButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased (_Button, _EventIdentifier);
		
		
		// Buttons are told apart only by the event identifier string they carry in the scene.
		if(_EventIdentifier == "BtnLogin")
		{
			OnLoginButtonPressed();
		} 
		else if (_EventIdentifier == "BtnExit" || _EventIdentifier == "BtnBGClose" || _EventIdentifier == "BtnCancel")
		{
			OnExitPressed();
		}
		else if(_EventIdentifier == "Btn_UserName")
		{
			// These three branches move keyboard focus of the shared text input to the box that
			// was tapped.
			_clTextInput.ChangeInputObject(_UsernameInputTextBox);
		}
		else if(_EventIdentifier == "Btn_UserPassword")
		{
			_clTextInput.ChangeInputObject(_UserPasswordInputTextBox);
		}
		else if(_EventIdentifier == "Btn_Email")
		{
			_clTextInput.ChangeInputObject(_UserEmailInputTextBox);
		}
		else if(_EventIdentifier == "BtnBoxGTC")
		{
			// The checkmark element's visibility is kept equal to the button's Selected state
			// after each toggle.
			_GTCButton.Selected = !_GTCButton.Selected;
            _GTCCheckElement.RenderActive = _GTCButton.Selected;
		}
		else if (_EventIdentifier == "BtnBoxSaveData")
		{
			_SaveDataButton.Selected = !_SaveDataButton.Selected;
            _SaveDataCheckElement.RenderActive = _SaveDataButton.Selected;
		}
		else if(_EventIdentifier == "BtnAgb")
		{
			// Both link buttons open URLs taken from the current CSollafenConfig.
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();
            CExternalInterfaceManager.Instance.OpenUrl(config.urlTos);
		}
		else if(_EventIdentifier == "BtnDataPrivacy")
		{
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();
            CExternalInterfaceManager.Instance.OpenUrl(config.urlPrivacy);
		}
	}

	private void OnExitPressed()
	{
		CDralaviaDebug.Log( "CPortalCreateAccountDialog: Aborted.");
		// The dialog is removed first; the callback then runs only when the delegate exists and
		// reports Valid, and this result carries loginPressed false with no field data set here.
		CLogicManager.Instance.RemoveLogic(this);
		CPortalCreateAccountDialogResult result = new CPortalCreateAccountDialogResult ();
		result.loginPressed = false;
		Result = result;
		
		if (_dialogParams.delegateDialogResult != null) 
		{
			if (_dialogParams.delegateDialogResult.Valid) 
			{
				_dialogParams.delegateDialogResult.Invoke((CPortalCreateAccountDialogResult)Result);
			}
		}
	}

	private void OnLoginButtonPressed ()
	{
		CDralaviaDebug.Log( "CPortalCreateAccountDialog: Login pressed.");
		
		// Old messages are cleared first so that only failures from this attempt are shown.
		ClearErrorTexts();



		string username = _clTextInput.GetInputText (_UsernameInputTextBox, true);
		string password = _clTextInput.GetInputText (_UserPasswordInputTextBox, true);
		string email = _clTextInput.GetInputText (_UserEmailInputTextBox, true);
		bool enableSave = _SaveDataButton.Selected;
		bool agbAccepted = _GTCButton.Selected;

		// The log line includes name, mail and the store flag but not the password.
		CDralaviaDebug.Log( "bStoreData " + enableSave + " mail " + email + " name " + username);

		// All three checks run before returning, so every failing field shows its message at once;
		// for example, username "a b", an empty password and email "x" set all three errors.
		bool hasError = false;
		if(string.IsNullOrEmpty(username) || username.Contains(" "))
		{
			UsernameError = CSingleton<CDralaviaLocaManager>.GetInstance().Get (600016);
			hasError = true;
		}
		if(string.IsNullOrEmpty(password) || password.Contains(" "))
		{
			PasswordError = CSingleton<CDralaviaLocaManager>.GetInstance().Get (600017);
			hasError = true;
		}
		// An email passes when it is non-empty, has no space and contains "@"; so "a@" is accepted
		// and "a.b" is rejected.
		if(string.IsNullOrEmpty(email) || email.Contains(" ") || !email.Contains("@"))
		{
			MailError = CSingleton<CDralaviaLocaManager>.GetInstance().Get (600015);
			hasError = true;
		}

		if(hasError)
		{
			return;
		}

		// The terms check runs only after the field checks pass; failing it opens an exclusive
		// CDialog named "CreateAccountErrorDialog" with ids 10000 and 600014 and returns without a
		// result.
		if(!agbAccepted)
		{
			CRDialogIds dialogIds = new CRDialogIds ("CreateAccountErrorDialog", 10000, 600014);
			CLogicManager.Instance.AddLogicExclusive<CDialog>(dialogIds);
			return;
		}

		// This result carries the store-data flag as currently selected, even though that row is
		// hidden.
		CPortalCreateAccountDialogResult result = new CPortalCreateAccountDialogResult ();
		result.loginPressed = true;
		result.allowStoreData = enableSave;
		result.email = email;
		result.username = username;
		result.password = password;
		Result = result;

		// The same validity check as the cancel path guards the callback.
		if (_dialogParams.delegateDialogResult != null) 
		{
			if (_dialogParams.delegateDialogResult.Valid) 
			{
				_dialogParams.delegateDialogResult.Invoke((CPortalCreateAccountDialogResult)Result);
			}
		}
	}

	#endregion
}
