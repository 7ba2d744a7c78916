using UnityEngine;

/// <summary>
/// CLogic for the InputDialog
/// </summary>
public class CInputDialog : CGuiLogicBase
{
    /// <summary>
    /// The result of the dialog
    /// you can register on this delegate and get the result of the dialog with a 
    /// delegate handler attached to this delegate
    /// </summary>
    public CDralaviaGenericDelegate<System.Action<CInputDialogResult>> delegateDialogResult = new CDralaviaGenericDelegate<System.Action<CInputDialogResult>>();    

    /// <summary>
    /// The dialogs parameter structure
    /// by passing this paramaters you can influence the dialogs behaviour
    /// </summary>
    protected CInputDialogParams m_Parameters;

    /// <summary>
    /// title of the dialog
    /// </summary>
    private CGuiTextBox m_TbTitle;
    /// <summary>
    /// text input box
    /// </summary>
    private CGuiTextBox m_TbInput;

    /// <summary>
    /// The cursor interval
    /// defines the interval at which the cursor blinks
    /// </summary>
    private float m_CursorInterval = 0.3f;

    /// <summary>
    /// The cursor interval jiffy.
    /// if the cursor interval is reached, than the cursor is displayed or hidden
    /// </summary>
    private float m_CursorIntervalJiffy = 0f;

    /// <summary>
    /// if enabled displays the cursor for the input field
    /// </summary>
    private bool m_ShowCursor = true;

    /// <summary>
    /// Sets the scene of the dialog
    /// </summary>
    public CInputDialog()
    {
        Scene = "InputDialog";
    }

    /// <summary>
    /// Parseparameters passed to this logic
    /// Structure will be CInputDialogParams
    /// </summary>
    /// <param name="_Params"></param>
    public override void OnParams(CLogicParams _Params)
    {
        CInputDialogParams param = _Params as CInputDialogParams;

        m_Parameters = param;

        base.OnParams(_Params);
    }

    /// <summary>
    /// Startup
    /// pipeline is defined in CGuiLogicBase::OnStart()
    /// </summary>
    public override void OnStart()
    {
        PopUp("dialogBG");

        base.OnStart();

        CDralaviaDebug.Assert(m_Parameters != null);

        // Title
        CGuiTextBox tbTitle = FindElement("TB_Title") as CGuiTextBox;
        CDralaviaDebug.Assert(tbTitle != null);
        tbTitle.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.titleLocaId, m_Parameters.TitleLocaParams);

        // The text is set first and only hidden afterwards; -1 means no text is shown.
        if(m_Parameters.titleLocaId == -1)
            tbTitle.GetComponent<CGuiTextBox>().renderer.active = false;

        // Supporting text above the input box
        CGuiTextBox tbDescription = FindElement("TB_Input") as CGuiTextBox;
        CDralaviaDebug.Assert(tbDescription != null);
        tbDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.aboveInfoLocaId, m_Parameters.DescriptionLocaParams);
        // store reference to this text block
        m_TbInput = tbDescription;

        // Informational text below the input box
        CGuiTextBox tbHead = FindElement("TB_Head") as CGuiTextBox;
        CDralaviaDebug.Assert(tbHead != null);
        tbHead.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.belowInfoLocaId, m_Parameters.HeadLocaParams);

        if(m_Parameters.belowInfoLocaId == -1)
            tbHead.GetComponent<CGuiTextBox>().renderer.active = false;

        // Description text
        CGuiTextBox tbDesc = FindElement("TB_Desc") as CGuiTextBox;
        CDralaviaDebug.Assert(tbDesc != null);
        // Shows the same text as set on TB_Input, because both use aboveInfoLocaId.
        tbDesc.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.aboveInfoLocaId, m_Parameters.DescriptionLocaParams);
        if(m_Parameters.aboveInfoLocaId == -1)
            tbDesc.GetComponent<CGuiTextBox>().renderer.active = false;

        // Button
        CGuiButton Btn_ChangeName = FindElement("GuiButton_ChangeName") as CGuiButton;
        CDralaviaDebug.Assert(Btn_ChangeName != null);
        CGuiTextBox tbButton = CUnityUtils.FindScript<CGuiTextBox>(Btn_ChangeName.gameObject, "TB");
        CDralaviaDebug.Assert(tbButton != null);
        tbButton.LocaId = m_Parameters.buttonLocaId;

        // Render Keyboard
        CTextFieldModificationParams newTextModificationParams = new CTextFieldModificationParams();
        newTextModificationParams.text = m_Parameters.standardInput;
        // The keyboard starts with standardInput, so the field shows the preset text at once.
        CInputManager.Instance.StartTextFieldModification(newTextModificationParams);
    }

    /// <summary>
    /// removal hook
    /// if this logic is removed during runtime, than you can add functionality to this hook
    /// </summary>
    /// <returns></returns>
    public override CLogicResult OnRemove()
    {
        CLogicResult oldResult = base.OnRemove();
        return oldResult;
    }

    /// <summary>
    /// This hook is called each update
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        // -1 means no limit. Text longer than the limit is cut every frame, e.g. maxChars 12 keeps
        // the first 12 characters.
        if (m_Parameters.maxChars != -1)
        {
            // check for a max char input enforcement
            if (CInputManager.Instance.KeyboardText.Length > m_Parameters.maxChars)
            {
                // truncate text ( backspacing is still allowed but enter is taken care of )
                CInputManager.Instance.KeyboardText = CInputManager.Instance.KeyboardText.Substring(0, m_Parameters.maxChars);
            }            
        }

        // fill the textbox that holds the input
        m_TbInput.Text = CInputManager.Instance.KeyboardText;

        // Blink timing example: with an interval of 0.3 and a time of 0.35, 0.3 is subtracted and
        // the cursor toggles, leaving 0.05, so the leftover time carries over and the rhythm does
        // not drift.
        if (m_Parameters.EnableCursor)
        {
            // check blink interval
            if (m_CursorIntervalJiffy >= m_CursorInterval)
            {
                // reduce interval
                m_CursorIntervalJiffy -= m_CursorInterval;
                // toggle show flag
                m_ShowCursor = !m_ShowCursor;
            }

            // add delta time
            m_CursorIntervalJiffy += CUtils.DeltaTime;

            // The "|" is added to the shown text only, after the keyboard text has been copied.
            if (m_ShowCursor)
            {
                m_TbInput.Text += "|";
            }
        }

        if (Input.GetKeyDown(KeyCode.Return))
            OnEnterPressed();
    }

    /// <summary>
    /// Hook for any button on this dialog
    /// </summary>
    /// <param name="_Button">Button.</param>
    /// <param name="_EventIdentifier">Event identifier.</param>
    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        base.OnGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnYes")
        {
            OnEnterPressed();
        }
        else
        {
            CDralaviaDebug.Log("InputDialog: Input not taken.");
            CInputDialogResult result = new CInputDialogResult();
            result.identifier = m_Parameters.identifier;
            // A cancel also returns the current text, which may end with the cursor "|".
            result.input = m_TbInput.Text;
            result.canceledInput = true;
            Result = result;

            if (delegateDialogResult != null)
            {
                if (delegateDialogResult.Valid)
                    delegateDialogResult.Invoke(Result as CInputDialogResult);
            }

            CLogicManager.Instance.RemoveLogic(this);
        }
    }

    /// <summary>
    /// Calls the delegate handler of the delegateDialogResult and fills it with
    /// a CInputDialogResult.
    /// if no delegate handler is attached, just the dialog will be removed
    /// </summary>
    private void OnEnterPressed()
    {
        // Removes the trailing "|" added in OnUpdate, so the result holds only the typed text.
        if (m_Parameters.EnableCursor && m_ShowCursor)
        {
            // remove the cursor sign
            m_TbInput.Text = m_TbInput.Text.Substring(0, m_TbInput.Text.Length - 1);
        }
        CDralaviaDebug.Log("InputDialog: Input taken.");
        CInputDialogResult result = new CInputDialogResult();
        result.identifier = m_Parameters.identifier;
        result.input = m_TbInput.Text;
        result.canceledInput = false;
        Result = result;

        if (delegateDialogResult != null)
        {
            if (delegateDialogResult.Valid)
                delegateDialogResult.Invoke(Result as CInputDialogResult);
        }

        CLogicManager.Instance.RemoveLogic(this);
    }

}
