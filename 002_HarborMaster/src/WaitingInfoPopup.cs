/*
 * Shows a popup with one description text box filled from its parameters. A flag on the parameters
 * controls whether the dialog background pop-up is played.
 */
using UnityEngine;


public class CWaitingInfoPopup : CGuiLogicBase 
{
	private CWaitingInfoPopupParams m_Params;

	public CWaitingInfoPopup()
	:base("WaitingInfoPopup")
	{}

	public CGuiTextBox DescriptionTextBox
	{
		get { return m_DescriptionTextBox; }
	}

	CGuiTextBox m_DescriptionTextBox;

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_Params = _Params as CWaitingInfoPopupParams;
	}
	
	public override void OnStart()
	{
		// OnParams must have received a CWaitingInfoPopupParams before start, otherwise m_Params
		// is null here.
		if(m_Params.doPopup)	
			PopUp("dialogBG");

		base.OnStart();

		m_DescriptionTextBox = FindElement("TB_Info") as CGuiTextBox;
		CDralaviaDebug.Assert(DescriptionTextBox != null, "DescriptionTextBox == null!");

		DescriptionTextBox.Text = m_Params.DescriptionText;
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}
}

public class CWaitingInfoPopupParams : CLogicParams
{
	private string m_descriptionText;
	public bool doPopup = true;

	public CWaitingInfoPopupParams(string _Identifier, string _descText)
	{
		m_Identifier = _Identifier;
		DescriptionText = _descText;
	}

	public string DescriptionText
	{
		get { return m_descriptionText; }
		set { m_descriptionText = value; }
	}
}
