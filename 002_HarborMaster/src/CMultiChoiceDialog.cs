/*
 * A generic dialog whose scene, title, detail text, button labels and result handling all come
 * from CMultiChoiceDialogParams. Any button release closes it and passes the button's event
 * identifier, together with the dialog's identifier, to the callback from the params.
 */
using UnityEngine;
using HarborMaster;

public class CMultiChoiceDialog : CGuiLogicBase
{
	protected CMultiChoiceDialogParams m_Parameters;
	
	private CGuiTextBox m_tbTitle;
	private CGuiTextBox m_tbDetail;
	
	public override void OnParams(CLogicParams _Params)
	{
		// No constructor sets Scene, so it is taken from the params here, before base.OnParams
		// runs. Params of another type make m_Parameters null, and this line then throws.
		m_Parameters = _Params as CMultiChoiceDialogParams;
		Scene = m_Parameters.m_Scene;
		base.OnParams(_Params);
	}
	
	public override void OnStart()
	{
		base.OnStart();
		
		CDralaviaDebug.Assert(m_Parameters != null);
		
		m_tbTitle = FindElement("TB_Title") as CGuiTextBox;
		CDralaviaDebug.Assert(m_tbTitle != null);
		m_tbTitle.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.m_TitleLocaId, m_Parameters.m_TitleLocaParams);
		
		m_tbDetail = FindElement("TB_Info") as CGuiTextBox;
		CDralaviaDebug.Assert(m_tbDetail != null);
		m_tbDetail.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.m_DescLocaId, m_Parameters.m_DescriptionLocaParams);
		
		if (m_Parameters.m_ButtonTexts != null)
		{
			for (int index=0; index < m_Parameters.m_ButtonTexts.Length; index++)
			{
				// Each entry pairs an element name (Key) with a loca id (Value). Elements without
				// a CGuiTextComponent keep their current label.
				CGuiElement e = FindElement(m_Parameters.m_ButtonTexts[index].Key);
				CDralaviaDebug.Assert(e != null);
				CGuiTextComponent tc = (e.gameObject.GetComponent<CGuiTextComponent>());
				if (tc != null)
				{
					tc.LocaId = m_Parameters.m_ButtonTexts[index].Value;
				}
			}
		}
		
		PopUp("dialogBG");
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		// The dialog is removed before the callback runs. The callback is optional and receives
		// the button's event identifier unchanged.
		CLogicManager.Instance.RemoveSingleLogic(this);
		
		if (m_Parameters.DialogCallback != null)
		{
			m_Parameters.DialogCallback(m_Parameters.m_Identifier, _EventIdentifier);
		}
	}
}
