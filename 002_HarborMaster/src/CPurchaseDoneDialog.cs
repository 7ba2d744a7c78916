/*
 * Shows a popup that confirms a purchase, with its title, description and OK-button label taken
 * from localization ids in the params. OnParams stores the ids and the params object, and OnStart,
 * after the popup background is set up, finds the text boxes and the button and applies those ids.
 * Pressing the OK button asks the loadup manager to request user info again.
 */
using UnityEngine;

public class CPurchaseDoneDialog : CGuiLogicBase
{
	private int m_okBtnLocaId;
	private CGuiButton m_okBtn;

    private GameObject m_DialogAnimation = null;
    private GameObject m_BackgroundAnimation = null;

	private CPurchaseDoneDialogParams m_Params;

    // own gui elements
	private CGuiTextBox m_TitleTextBox;
    public CGuiTextBox TitleTextBox
    {
        get
        {
            return m_TitleTextBox;
        }
    }
    private void SetTitleTextBox(CGuiTextBox val)
    {
        m_TitleTextBox = val;
    }

    private CGuiTextBox m_DescriptionTextBox;
    public CGuiTextBox DescriptionTextBox
    {
        get
        {
            return m_DescriptionTextBox;
        }
    }
    private void SetDescriptionHeaderTextBox(CGuiTextBox val)
    {
        m_DescriptionTextBox = val;
    }

    private int m_TitleLocaId;
    public int TitleLocaId
    {
        get
        {
            return m_TitleLocaId;
        }
    }
    private void SetTitleLocaId(int val)
    {
        m_TitleLocaId = val;
    }

    private int m_DescLocaId;
    public int DescLocaId
    {
        get
        {
            return m_DescLocaId;
        }
    }
    private void SetDescLocaId(int val)
    {
        m_DescLocaId = val;
    }

    public CPurchaseDoneDialog()
    {
        Scene = "PurchaseDoneDialog";
    }

    /// <summary>
    /// Can run before OnStart, when the text boxes are still unset; the null checks skip them then
    /// and OnStart applies the ids instead.
    /// </summary>
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        CPurchaseDoneDialogParams PaarmsBuffer = _Params as CPurchaseDoneDialogParams;

		// Stored even when the cast fails, and OnStart then reads its DescriptionLocaParams, so
		// this dialog expects CPurchaseDoneDialogParams.
		m_Params = PaarmsBuffer;
        if (PaarmsBuffer != null)
        {
            SetTitleLocaId(PaarmsBuffer.TitleLocaId);
            SetDescLocaId(PaarmsBuffer.DescriptionLocaId);
			m_okBtnLocaId = PaarmsBuffer.OkButtonID;

            if (TitleTextBox != null)
            {
                TitleTextBox.LocaId = PaarmsBuffer.TitleLocaId;
            }
            if (DescriptionTextBox != null)
            {
                DescriptionTextBox.LocaId = PaarmsBuffer.DescriptionLocaId;
            }
        }
    }

    public override void OnStart()
    {
        // PopUp with the background element is called before the base start.
        PopUp("dialogBG");
        base.OnStart();

        CGuiElement BG;
        BG = FindElement("TB_smallDialogTitel");
        if (BG != null && BG as CGuiTextBox)
            SetTitleTextBox(BG as CGuiTextBox);
        TitleTextBox.LocaId = TitleLocaId;

        BG = FindElement("TB_Info");
        if (BG != null && BG as CGuiTextBox)
            SetDescriptionHeaderTextBox(BG as CGuiTextBox);
        // The description is resolved to text with the params' format arguments, unlike the title,
        // which is set by id.
        DescriptionTextBox.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(DescLocaId, this.m_Params.DescriptionLocaParams);

        // The OK label is looked up on a child named "TB" of this button.
        m_okBtn = FindElement("GuiButton_NeuLaden") as CGuiButton;
		CDralaviaDebug.Assert(m_okBtn != null);

		CGuiTextBox buttonText = CUnityUtils.FindScript<CGuiTextBox>(m_okBtn.gameObject, "TB");
		CDralaviaDebug.Assert(buttonText != null);
		buttonText.LocaId = m_okBtnLocaId;
   }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        OnGuiButtonReleased(_EventIdentifier);
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    private void OnGuiButtonReleased(string _EventIdentifier)
    {
		switch(_EventIdentifier)
		{
		// Only "BtnOk" is handled, and the dialog does not remove itself here.
		case "BtnOk":
			HarborMaster.CLoadupManager.Instance.PerformRequestUserInfo();
			break;
		}
    }
}

public class CPurchaseDoneDialogParams : CLogicParams
{
    /// <summary>
    /// Empty by default, so the description is formatted with no arguments unless a caller fills
    /// this in.
    /// </summary>
    public object[] DescriptionLocaParams = new object[0];

    public CPurchaseDoneDialogParams(string _Identifier, int titleID, int descriptionID, int okButtonID)
    {
        m_Identifier = _Identifier;
        TitleLocaId = titleID;
        DescriptionLocaId = descriptionID;
		OkButtonID = okButtonID;
    }
    private int m_TitleLocaId;
    public int TitleLocaId
    {
        get
        {
            return m_TitleLocaId;
        }
        set
        {
            m_TitleLocaId = value;
        }
    }


    private int m_DescriptionLocaId = 0;
    public int DescriptionLocaId
    {
        get
        {
            return m_DescriptionLocaId;
        }
        set
        {
            m_DescriptionLocaId = value;
        }
    }
    
	private int m_OkListenerLocaId = 0;
	public int OkButtonID
	{
		get
		{
			return m_OkListenerLocaId;
		}
		set
		{
			m_OkListenerLocaId = value;
		}
	}
}
