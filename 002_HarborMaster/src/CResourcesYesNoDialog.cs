/*
 * Shows a confirmation dialog with a title, a description and one resource icon per row of a
 * resource table, and reports whether the player accepted. BtnYes reports yesPressed as true,
 * while BtnNo and BtnExit report false. In each case the result is stored on the logic, passed to
 * a valid result delegate, and the dialog is removed at once. Any other button identifier goes
 * only to the base handler.
 */
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

public class CResourcesYesNoDialog : CGuiLogicBase
{
	protected CResourcesYesNoDialogParams m_Parameters;
	
	public CResourcesYesNoDialog()
	{
		Scene = "ResourcesYesNoDialog";
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnParams(CLogicParams _Params)
	{
		// A wrong parameter type leaves m_Parameters null, which the assertion in OnStart catches.
		CResourcesYesNoDialogParams Params = _Params as CResourcesYesNoDialogParams;
		m_Parameters = Params;
		base.OnParams(_Params);
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnStart()
	{
		base.OnStart();
		
		CDralaviaDebug.Assert(m_Parameters != null);
		
		// title text
		CGuiTextBox tbTitle = FindElement("TB_Title") as CGuiTextBox;
		CDralaviaDebug.Assert(tbTitle != null);
		tbTitle.Text = m_Parameters.titleText;
		
		// description text
		CGuiTextBox tbDescription = FindElement("TB_Info") as CGuiTextBox;
		CDralaviaDebug.Assert(tbDescription != null);
		tbDescription.Text = m_Parameters.descText;
		
		// resources
		MelveLio.CGuiResourceList listResources = FindElement("ResList") as MelveLio.CGuiResourceList;
		CDralaviaDebug.Assert(listResources != null);
		
		// One icon per table row; an empty table shows none.
		for (int i=0; i<m_Parameters.resources.GetNumRows(); i++)
		{
			CResourceTable.CTableRow refRow = m_Parameters.resources.GetRow(i);
			listResources.AddResourceIcon(refRow);
		}
			
		PopUp("dialogBG");
	}
	
	//////////////////////////////////////////////////////////////////
	public override CLogicResult OnRemove()
	{
		if (m_Parameters != null)
		{
			// Clear delegate so no callbacks will be made after ok button is pressed
			if (m_Parameters.delegateDialogResult != null)
			{
				// Runs on removal, after the button handler has already invoked the delegate.
				m_Parameters.delegateDialogResult.Clear();
			}
		}
	
		return base.OnRemove();
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		if (_EventIdentifier == "BtnYes")
		{
			CDralaviaDebug.Log("CResourcesYesNoDialog: Yes pressed.");

			CResourcesYesNoDialogResult Result = new CResourcesYesNoDialogResult();
			Result.yesPressed = true;
			Result.identifier = m_Parameters.m_Identifier;
			this.Result = Result;		// Store dialog result in logic itself
			
			// Then report back to the caller
			if (m_Parameters.delegateDialogResult != null)
			{
				// Delivered before the RemoveLogic call below, since OnRemove clears the delegate.
				if (m_Parameters.delegateDialogResult.Valid)
					m_Parameters.delegateDialogResult.Invoke((CResourcesYesNoDialogResult)Result);
			}
			
			// immediately remove
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnNo" ||
			     _EventIdentifier == "BtnExit")
		{
			CDralaviaDebug.Log("CResourcesYesNoDialog: No pressed.");

			// no pressed
			CResourcesYesNoDialogResult Result = new CResourcesYesNoDialogResult();
			// Exit counts as a refusal, the same as No.
			Result.yesPressed = false;
			Result.identifier = m_Parameters.m_Identifier;
			this.Result = Result;	// Store dialog result in logic itself
			
			// Then report back to the caller
			if (m_Parameters.delegateDialogResult != null)
			{
				if (m_Parameters.delegateDialogResult.Valid)
					m_Parameters.delegateDialogResult.Invoke((CResourcesYesNoDialogResult)Result);
			}
			
			// immediately remove
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
