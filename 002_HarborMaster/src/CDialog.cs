/*
 * Shows a small popup dialog with a title, a description and an OK button, configured by a
 * CRDialogIds params object. OnParams works out the title and description, using the given text
 * first and the localization ids as a fallback. OnStart uses those values to fill the text boxes,
 * hides the close button when exit is not allowed, and sets the OK label's loca id. A button
 * release stores a CRDialogResult in Result, may close the dialog, and may pass the result to the
 * delegate.
 */
using System;
using UnityEngine;

public class CDialog : CGuiLogicBase
{
	//##############################
	// data

	// elements

	private CGuiTextBox m_TitleTextBox;
	private CGuiTextBox m_DescriptionTextBox;
	private int m_OkButtonID;

	// params
	private string					m_TitleText;
	private string					m_DescriptionText;
	private CGuiButton m_OkButton;
	private GameObject				m_ParticleA30Small;
	private GameObject				m_ParticleA30SmallMax;
	private CRDialogIds m_DialogIds;

	//==============================
	// constructor

	public CDialog() { Scene = "SmallDialog"; }


	//==============================
	// event implementation

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);

		// OnStart and OnButtonPressed read m_DialogIds without checking it, so the params are
		// expected to be a CRDialogIds.
		m_DialogIds = _Params as CRDialogIds;

		if(m_DialogIds != null)
		{
			// speichern

            m_TitleText = m_DialogIds.TitleText;
        
			// The loca manager supplies the title from TitleLocaId only when TitleText is null.
			if(m_TitleText == null)
				m_TitleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_DialogIds.TitleLocaId);


			m_DescriptionText = m_DialogIds.DescriptionText;
			// The description uses the same fallback, and it also passes DescriptionLocaParams to
			// the lookup.
			if (m_DescriptionText == null) 
				m_DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_DialogIds.DescriptionLocaId, m_DialogIds.DescriptionLocaParams);

            m_OkButtonID = m_DialogIds.OkButtonID;
		}
	}

	public override void OnStart()
	{
		PopUp("dialogBG");

		base.OnStart();

        //##############################
        // set data

        m_TitleTextBox = FindElement("TB_smallDialogTitel") as CGuiTextBox;
		
		CDralaviaDebug.Assert(m_TitleTextBox != null, "TitleTextBox == null!");
		
		m_TitleTextBox.Text = m_TitleText;
        
        m_DescriptionTextBox = FindElement("TB_Info") as CGuiTextBox;
        CDralaviaDebug.Assert(m_DescriptionTextBox != null, "DescriptionTextBox == null!");
        m_DescriptionTextBox.Text = m_DescriptionText;
		

        // When exit is not allowed, the background close button is hidden and disabled if the
        // scene has one. The exit events also skip closing in OnButtonPressed.
        if (m_DialogIds.bAllowExit == false)
        {
            CGuiElement closeButton = FindElement("GuiButton_CloseBg");
            if (closeButton != null)
            {
                closeButton.RenderActive = false;
                closeButton.Enabled = false;
            }
        }


		m_OkButton = FindElement("GuiButton_Ok") as CGuiButton;

		CDralaviaDebug.Assert(m_OkButton != null);
		// The OK label is the child text box named "TB", and it gets m_OkButtonID as its loca id
		// instead of direct text.
		CGuiTextBox aTextbox = CUnityUtils.FindScript<CGuiTextBox>(m_OkButton.gameObject, "TB");
		CDralaviaDebug.Assert(aTextbox != null);
		aTextbox.LocaId = m_OkButtonID;
	}


    //==============================
    //##############################
    // on events
    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        OnButtonPressed(_EventIdentifier);
    }

	public override void OnEnd()
	{
		base.OnEnd();

		// Only m_ParticleA30Small is destroyed here. Both references are reset afterwards, so a
		// repeated OnEnd skips this block.
		if(m_ParticleA30Small != null)
		{
			UnityEngine.Object.Destroy(m_ParticleA30Small);

			m_ParticleA30Small = null;
			m_ParticleA30SmallMax = null;
		}
	}


    //##############################
    // on Button pressed
    private void OnButtonPressed(string _EventIdentifier)
    {
        switch (_EventIdentifier)
        {
            case "BtnExit":
            case "BtnBGClose":
            {
                // Result records a cancel even when exit is not allowed and the dialog stays open.
                Result = new CRDialogResult(m_DialogIds, false);

                if(m_DialogIds.bAllowExit)
                {
                    CLogicManager.Instance.RemoveLogic(this);

                    // The delegate is invoked after RemoveLogic, and only when it reports Valid.
                    if(m_DialogIds.delegateDialogResult != null && m_DialogIds.delegateDialogResult.Valid)
                    {
                        m_DialogIds.delegateDialogResult.Invoke((CRDialogResult)Result);
                    }
                }
                break;
            }
            case "BtnOk":
            {
                Result = new CRDialogResult(m_DialogIds, true);

                // With bCloseOnOk false the dialog stays open, so each OK press builds a new
                // result and invokes the delegate again.
                if(m_DialogIds.bCloseOnOk)
                {
                    CLogicManager.Instance.RemoveLogic(this);
                }

                if(m_DialogIds.delegateDialogResult != null && m_DialogIds.delegateDialogResult.Valid)
                {
                    m_DialogIds.delegateDialogResult.Invoke((CRDialogResult)Result);
                }
                break;
            }
            default:
            {
                break;
            }

        }
        
    }
}
