/*
 * Shows a localized yes/no dialog and reports which button was pressed. The description comes from
 * supplied text or is resolved from a loca id when the parameters arrive, while the title and
 * button labels use loca ids. Either button removes the dialog, stores a result carrying the
 * caller's identifier, and invokes the caller's delegate if it is valid. Removing the dialog
 * clears that delegate.
 */
using System;
using UnityEngine;

public class CYesNoDialog : CGuiLogicBase 
{
    public CYesNoDialog()
        : base("YesNoDialog")
    { }

    public override void OnParams(CLogicParams _Params)
    {
        m_Parameters = _Params as CYesNoDialogParams;

        // Text supplied directly takes precedence, and a loca lookup happens only when descText is
        // null. The resolved text is written back into the caller's parameter object.
        if (m_Parameters.descText == null)
        {
            // Get the loca-string
            m_Parameters.descText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.descLocaId, m_Parameters.DescriptionLocaParams);
        }

        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        PopUp("dialogBG");
        base.OnStart();

        CDralaviaDebug.Assert(m_Parameters != null);

        // TITLE
        CGuiTextBox Title = FindElement("TB_Title") as CGuiTextBox;
        CDralaviaDebug.Assert(Title != null);
        Title.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.titleLocaId, m_Parameters.TitleLocaParams);

        // Description
        CGuiTextBox Description = FindElement("TB_Info") as CGuiTextBox;
        CDralaviaDebug.Assert(Description != null);
        Description.Text = m_Parameters.descText;

        // Yes-Button
        CGuiButton yesButton = FindElement("GuiButton_Yes") as CGuiButton;
        CDralaviaDebug.Assert(yesButton != null);

        // Button labels are set by loca id on the child text box named "TB", and the text box
        // handles the localization.
        CGuiTextBox labelYesButton = CUnityUtils.FindScript<CGuiTextBox>(yesButton.gameObject, "TB");
        CDralaviaDebug.Assert(labelYesButton != null);
        labelYesButton.LocaId = m_Parameters.yesButtonLocaId;

        // No-Button
        CGuiButton NoButton = FindElement("GuiButton_No") as CGuiButton;
        CDralaviaDebug.Assert(NoButton != null);

        CGuiTextBox labelNoButton = CUnityUtils.FindScript<CGuiTextBox>(NoButton.gameObject, "TB");
        CDralaviaDebug.Assert(labelNoButton != null);
        labelNoButton.LocaId = m_Parameters.noButtonLocaId;
    }

    public override CLogicResult OnRemove()
    {
        if (m_Parameters.delegateDialogResult != null)
            m_Parameters.delegateDialogResult.Clear();

        CLogicResult logicResult = base.OnRemove();
        return logicResult;
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        base.OnGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnYes")
        {
            CDralaviaDebug.Log("YesNoDialog: Yes pressed.");

            // The dialog is removed before the result is built and the delegate is invoked.
            CLogicManager.Instance.RemoveLogic(this);


            CYesNoDialogResult yesNoResult = new CYesNoDialogResult();

            yesNoResult.identifier = m_Parameters.identifier;
            yesNoResult.yesPressed = true;

            Result = yesNoResult;

            if (m_Parameters.delegateDialogResult != null && m_Parameters.delegateDialogResult.Valid)
            {
                m_Parameters.delegateDialogResult.Invoke((CYesNoDialogResult)Result);
            }
        }
        else if (_EventIdentifier == "BtnNo" || _EventIdentifier == "BtnExit" )
        {
            CDralaviaDebug.Log("YesNoDialog: No pressed.");

            CLogicManager.Instance.RemoveLogic(this);

            CYesNoDialogResult yesNoResult = new CYesNoDialogResult();
            yesNoResult.identifier = m_Parameters.identifier;
            yesNoResult.yesPressed = false;

            Result = yesNoResult;

            if (m_Parameters.delegateDialogResult != null && m_Parameters.delegateDialogResult.Valid)
            {
                m_Parameters.delegateDialogResult.Invoke((CYesNoDialogResult)Result);
            }
        }
    }

    protected CYesNoDialogParams m_Parameters;
}

public class CYesNoDialogParams : CLogicParams
{

    public string identifier;
    public object userData;
    public int titleLocaId;
    public int descLocaId;
    public string descText;

    public object[] TitleLocaParams = new object[0];
    public object[] DescriptionLocaParams = new object[0];

    /// <summary>
    /// These are the default loca ids for the button labels, and callers can replace them per
    /// dialog.
    /// </summary>
    public int yesButtonLocaId = 10062;
    public int noButtonLocaId = 10063;

    public CDralaviaGenericDelegate<Action<CYesNoDialogResult>> delegateDialogResult;


}
