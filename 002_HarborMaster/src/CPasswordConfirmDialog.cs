/*
 * Shows a modal password prompt whose texts come from CPasswordConfirmDialogParams, takes a
 * secret-string entry and reports the outcome as a CPasswordConfirmDialogResult. OnParams must run
 * before OnStart, which fills the labels and builds the text input; OnUpdate then feeds keystrokes
 * to that input. The yes button and the Return key both go through AcceptInput, which rejects an
 * empty entry, and the no and exit buttons go through Abort. Both paths store Result, remove the
 * dialog through CLogicManager and then call the caller's handler if it is still valid.
 */
using UnityEngine;

public class CPasswordConfirmDialog : CGuiLogicBase
{
	protected CPasswordConfirmDialogParams m_params = null;

	private CGuiTextBox m_passwordTextBox = null;
	private CGuiTextInput m_textInput = null;

	public CPasswordConfirmDialog()
	{
		Scene = "PasswordConfirmDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
		// The as cast leaves m_params null for any other params type, and the assert in OnStart
		// catches that.
		m_params = _Params as CPasswordConfirmDialogParams;
		base.OnParams(_Params);
	}

	public override void OnStart()
	{
		PopUp("dialogBG");
		base.OnStart();

		CDralaviaDebug.Assert(m_params != null);

		CGuiTextBox tb = FindElement("TB_Title") as CGuiTextBox;
		CDralaviaDebug.Assert(tb != null);
		tb.Text = m_params.titleText;

		tb = FindElement("TB_Desc") as CGuiTextBox;
		CDralaviaDebug.Assert(tb != null);
		tb.Text = m_params.descText;

		tb = FindElement("TB_SubDesc") as CGuiTextBox;
		CDralaviaDebug.Assert(tb != null);
		tb.Text = m_params.subDescText;
		
		tb = FindElement("TB_BtnYes") as CGuiTextBox;
		CDralaviaDebug.Assert(tb != null);
		tb.Text = m_params.yesButtonText;

		m_passwordTextBox = FindElement("TB_Password") as CGuiTextBox;
		CDralaviaDebug.Assert(m_passwordTextBox != null);

		// The password box is wrapped in an input form flagged for secret strings, and the input
		// starts empty so no earlier text carries over.
		CGuiTextInputForm form = new CGuiTextInputForm(m_passwordTextBox);
		form.m_bEnableSecretString = true;
		m_textInput = new CGuiTextInput(form, false);
		m_textInput.SetInputText(m_passwordTextBox, "");
	}

	public override CLogicResult OnRemove()
	{
		// make sure that the handler is invalidated to avoid garbage
		if(m_params.delegateDialogResult != null)
			m_params.delegateDialogResult.Clear();

		CLogicResult result = base.OnRemove();            

		return result;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// process the input
		if(m_textInput != null)
			m_textInput.Update();

        // Return confirms the same way as the yes button, including the empty-password check.
        if (Input.GetKeyDown(KeyCode.Return))
            AcceptInput();
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		if(_EventIdentifier == "Btn_TextBox")
		{
			// Tapping the box area points text input back at the password box.
			m_textInput.ChangeInputObject(m_passwordTextBox);
		}

		if(_EventIdentifier == "BtnYes")
		{
			CDralaviaDebug.Log("PasswordConfirmDialog: Yes pressed.");

			AcceptInput();
		}
		else if(_EventIdentifier == "BtnNo" || _EventIdentifier == "BtnExit")
		{
			CDralaviaDebug.Log("YesNoDialog: No pressed.");

			Abort();
		}
	}

	void AcceptInput()
	{
		CDralaviaDebug.Log("PasswordConfirmDialog: AcceptInput.");

		if(m_textInput == null)
		{
			CDralaviaDebug.Log("text input objects invalid!");
			return;
		}

		string password = m_textInput.GetInputText(m_passwordTextBox, true);

		// only accept input  if not empty
		if(string.IsNullOrEmpty(password))
		{
			// An empty entry leaves the dialog open with no result, so the user can keep typing.
			CDralaviaDebug.Log("InputPasswort missing!");
			return;
		}

		CPasswordConfirmDialogResult result = new CPasswordConfirmDialogResult();
		result.yesPressed = true;
		result.passwordEntered = password;

		// Result is set before RemoveLogic, so it is already in place while the logic is removed,
		// and the handler then gets the same object.
		Result = result;

		CLogicManager.Instance.RemoveLogic(this);

		// call respond handler
		if(m_params.delegateDialogResult != null)
		{
			if(m_params.delegateDialogResult.Valid)
			{
				m_params.delegateDialogResult.Invoke(Result as CPasswordConfirmDialogResult);
			}
		}
	}

	/// <summary>
	/// user pressed cancel button
	/// </summary>
	void Abort()
	{
		CDralaviaDebug.Log("PasswordConfirmDialog: Aborted.");

		CPasswordConfirmDialogResult result = new CPasswordConfirmDialogResult();
		result.yesPressed = false;
		// Cancel reports yesPressed false with an empty, non-null password.
		result.passwordEntered = string.Empty;

		Result = result;

		CLogicManager.Instance.RemoveLogic(this);

		// call respond handler
		if(m_params.delegateDialogResult != null)
		{
			if(m_params.delegateDialogResult.Valid)
			{
				m_params.delegateDialogResult.Invoke(Result as CPasswordConfirmDialogResult);
			}
		}
	}
}
