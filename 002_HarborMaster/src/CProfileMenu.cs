/*
 * Drives the profile popup. On start it locks entity input and fills text boxes with harbor, user,
 * level, XP, sign-in and build data, and shows the connect section only to anonymous users and the
 * anchor and delete sections only to the rest. The avatar arrives later through a callback. Button
 * events route to close, rename through an input dialog, account deletion or account linking, and
 * input is unlocked when the logic ends.
 */
using UnityEngine;
using System;

public class CProfileMenu : CGuiLogicBase
{
    private CGuiElement m_HarborName;

    public CProfileMenu()
    {
        IsPopup = false;

        Scene = "ProfileMenu";
	}

    public override void OnStart()
    {
        base.OnStart();

        CEntityManager.Instance.LockInput();

		// Kept in a field so that HarborNameChanged can update the shown name later.
		m_HarborName = FindElement("TB_HarborName");
		CDralaviaDebug.Assert(m_HarborName != null, "TB_HarborName is missing");
		m_HarborName.GetComponent<CGuiTextComponent>().Text = CHarborManager.Instance.HarborName;

		// Runs asynchronously; AvatarLoaded sets the image only when the texture is not null.
		CUserInfoManager.Instance.GetAvatarImageAsync(AvatarLoaded);

		string userName = CUserInfoManager.Instance.userName;
		if(userName == null)
		{
			userName = CSingleton<CDralaviaLocaManager>.GetInstance().Get((int)EnumLocaStrings.ANONYMOUS);
		}

		SetTextBoxText("TB_ProfileName", userName);

		string portalId = CUserInfoManager.Instance.portalId;
		if(portalId == null)
		{
			portalId = "-";
		}
		SetTextBoxText("TB_PortalId", portalId);

		SetTextBoxText("TB_UserId", CUserInfoManager.Instance.userId);
		SetTextBoxText("TB_UserLevel", CPlayerManager.Instance.Level.ToString());
		SetTextBoxText("TB_UserXP", CPlayerManager.Instance.XP.ToString());
		SetTextBoxText("TB_UserXPNeed", CPlayerManager.Instance.GetXPLackingToNextLevel().ToString());

		// A value of 0 or less means no registration time, so "-" is shown.
		int signInTimeStampMillis = CGameLogic.currentInstance.Params.signInData.timeRegistered;

		if(signInTimeStampMillis > 0)
		{
			SRDateTime signInDate = new SRDateTime(signInTimeStampMillis);
			System.DateTime signIn = signInDate.ToSystemDateTime();

			SetTextBoxText("TB_UserDate", signIn.ToShortDateString());
		}
		else
		{
			SetTextBoxText("TB_UserDate", "-");
		}

		// Shown as the time elapsed since the last daily login bonus claim, not as a date.
		int lastLoginTimeStampMillis = CGameLogic.currentInstance.Params.signInData.timeLastDailyLoginBonusClaimed;

		if(lastLoginTimeStampMillis > 0)
		{
			SRDateTime now = SRDateTime.Now();
			SRDateTime lastLoginDate = new SRDateTime(lastLoginTimeStampMillis);
			SRTimeSpan timeSinceLastLogin = now - lastLoginDate;

			SetTextBoxText("TB_LoginDate", timeSinceLastLogin.GetTimeString());
		}
		else
		{
			SetTextBoxText("TB_LoginDate", "-");
		}

		SetTextBoxText("TB_UserVersion", CRGlobals.BUILD_ID);

		FindElement("Anchor").Enabled = !CUserInfoManager.Instance.IsAnonymous;
		FindElement("Anchor").RenderActive = !CUserInfoManager.Instance.IsAnonymous;

		FindElement("SectionConnect").Enabled = CUserInfoManager.Instance.IsAnonymous;
		FindElement("SectionConnect").RenderActive = CUserInfoManager.Instance.IsAnonymous;

		FindElement("SectionDelete").Enabled = !CUserInfoManager.Instance.IsAnonymous;
		FindElement("SectionDelete").RenderActive = !CUserInfoManager.Instance.IsAnonymous;
    }

	void SetTextBoxText(string id, string value)
	{
		// A hard cast, so an element with this id that is not a text box throws before the assert.
		CGuiTextBox textBox = (CGuiTextBox)FindElement(id);
		CDralaviaDebug.Assert(textBox != null, "TextBox " + id + " not found!");
		textBox.Text = value;
	}

    public override void OnEnd()
    {
        base.OnEnd();

		// The entity manager can already be gone by the time the menu closes, so unlocking is
		// skipped then.
		if(CEntityManager.Instance != null)
		{
        	CEntityManager.Instance.UnlockInput();
		}
    }
	
	void AvatarLoaded(Texture tex)
	{
		if(tex != null)
	    {
	        CGuiElement avatar = FindElement("ImgAvatar");
	        CDralaviaDebug.Assert(avatar != null, "ImgAvatar missing!");
	        Renderer rend = avatar.renderer;
	        rend.material.mainTexture = tex;
		}
	}

	public override void OnGuiButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased (_Button, _EventIdentifier);

		// Passes control to the private overload with its arguments swapped.
		OnGuiButtonReleased(_EventIdentifier, _Button);
	}

    void OnGuiButtonReleased(string identifier, CGuiButton _Button)
    {
        if(identifier == "BtnClose" ||
            identifier == "BtnBGClose")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (identifier == "changeName")
        {

			CInputDialogParams inputDialogParams = new CInputDialogParams();
			inputDialogParams.identifier = "ChangeHarborNameDialog";
			inputDialogParams.titleLocaId = (int)EnumLocaStrings.DIALOG_HARBOR_NAME_TITLE;
			inputDialogParams.aboveInfoLocaId = (int)EnumLocaStrings.DIALOG_HARBOR_NAME_ABOVE_TEXT;
			inputDialogParams.belowInfoLocaId = (int)EnumLocaStrings.DIALOG_HARBOR_NAME_BELOW_TEXT;
			inputDialogParams.buttonLocaId = (int)EnumLocaStrings.DIALOG_COMMON_BUTTON_OK_STANDARD;
			// Limits the new harbor name to 16 characters, and the field is prefilled with the
			// current name.
			inputDialogParams.maxChars = 16;
			inputDialogParams.EnableCursor = true;
			inputDialogParams.standardInput = CHarborManager.Instance.HarborName;
			inputDialogParams.DescriptionLocaParams = new object[] {};

			CInputDialog dialog = CLogicManager.Instance.AddLogicExclusive<CInputDialog>(inputDialogParams);

			dialog.delegateDialogResult += InputDialogCallback;
        }
		else if(identifier == "BtnDelete")
		{
			HarborMaster.CExternalInterfaceManager.Instance.ProcessDeleteAccount();
		}
		else if(identifier == "BtnConnect")
		{
			Dralavia.Plugins.Alvario.CSollafenLinkAccountProcedureManager.Instance.ShowLinkAccountDialog(false);
		}
    }


	/// <summary>
	/// Applies the input unless the dialog was cancelled.
	/// </summary>
	private void InputDialogCallback(CInputDialogResult _result)
	{
		if (!_result.canceledInput)
		{
			HarborNameChanged(_result.input);
		}
	}

    /// <summary>
    /// Always refreshes the text box; the harbor manager is written only when the name really
    /// changed.
    /// </summary>
    public void HarborNameChanged(string newName)
    {
        m_HarborName.GetComponent<CGuiTextComponent>().Text = newName;
        if (CHarborManager.Instance.HarborName != newName)
        {
            CHarborManager.Instance.HarborName = newName;
        }
    }
}
