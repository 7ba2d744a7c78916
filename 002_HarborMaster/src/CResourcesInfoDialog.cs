/*
 * Shows a dialog that lists resource items under a title and description, and reports a result
 * when it closes. OnStart builds one icon per item and keeps each item paired with its icon. A
 * close button either returns the result and removes the dialog at once, or first animates claim
 * icons from those icon positions and returns the result when the animations end. The result
 * delegate is cleared on removal, so it has to be invoked before RemoveLogic.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;
using HarborMaster.Gui;

public class CResourcesInfoDialog : CGuiLogicBase
{
	/// <summary>
	/// Item and icon pairs in list order; the icon positions are the start points for the claim
	/// animations.
	/// </summary>
	private List<KeyValuePair<CResourceItemData, CGuiResourceIcon>> m_lstResourceItems = new List<KeyValuePair<CResourceItemData, CGuiResourceIcon>>();

	protected CResourcesInfoDialogParams m_Parameters;
	
	public CResourcesInfoDialog()
	{
		Scene = "ResourcesInfoDialog";
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnParams(CLogicParams _Params)
	{
		// A parameter object of another type yields null, which the assertion in OnStart reports.
		CResourcesInfoDialogParams Params = _Params as CResourcesInfoDialogParams;
		m_Parameters = Params;
		base.OnParams(_Params);
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnStart()
	{
		base.OnStart();
		
		CDralaviaDebug.Assert(m_Parameters != null);
		
		RootElementClaimIcons = FindElement("ClaimIconRoot");
		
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
		
		// An empty resourceItems list produces no icons and no claim animations.
		for (int i=0; i<m_Parameters.resourceItems.Count; i++)
		{
			CResourceItemData item = m_Parameters.resourceItems[i];
			CGuiResourceIcon icon = listResources.AddResourceIcon(item);
			
			m_lstResourceItems.Add(new KeyValuePair<CResourceItemData, CGuiResourceIcon>(item, icon));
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
				m_Parameters.delegateDialogResult.Clear();
			}
		}
	
		return base.OnRemove();
	}
	
	//////////////////////////////////////////////////////////////////
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		if (_EventIdentifier == "BtnExit" || 
			_EventIdentifier == "BtnBGClose" || 
			_EventIdentifier == "BtnYes") // yes-button is used as main ok button
		{
			// On the animated path, the result is produced in OnAllClaimIconAnimationsFinished
			// instead of here.
			if (m_Parameters.bAnimateClaimIcons)
			{
				SpawnClaimIcons();
				
				// remove when animation done.
				RemoveAfterClaimIconsFinished();
				
				PopOut("dialogBG");
				UnDim("background");
			}
			else
			{
				// The result is delivered before RemoveLogic because OnRemove clears the delegate.
				HandleResultCreation();

				// immediately remove
				CLogicManager.Instance.RemoveLogic(this);
			}
			
		}
	}
	
	//////////////////////////////////////////////////////////////////
	protected override void OnAllClaimIconAnimationsFinished()
	{
		HandleResultCreation();
	}

	//////////////////////////////////////////////////////////////////
	private void HandleResultCreation()
	{
		CResourcesInfoDialogResult Result = new CResourcesInfoDialogResult() { identifier = m_Parameters.m_Identifier };
		// The result is stored on the logic as well as sent, so it exists even when no delegate is
		// set.
		this.Result = Result;	// Store logic result in logic itself
		
		// Then report back to the caller
		if (m_Parameters.delegateDialogResult != null)
		{
			if (m_Parameters.delegateDialogResult.Valid)
				m_Parameters.delegateDialogResult.Invoke((CResourcesInfoDialogResult)Result);
		}
	}

	//////////////////////////////////////////////////////////////////
	private void SpawnClaimIcons()
	{
		for (int i=0; i<m_lstResourceItems.Count; i++)
		{
			CResourceItemData item = m_lstResourceItems[i].Key;
			Vector3 vecShowFrom = m_lstResourceItems[i].Value.transform.position;

			SpawnClaimIcon(item, vecShowFrom);
		}
	}
}


public class CResourcesInfoDialogParams : CLogicParams
{
	public CDralaviaGenericDelegate<System.Action<CResourcesInfoDialogResult>> delegateDialogResult;
	
	/// <summary>
	/// Defaults to an empty list, which gives a dialog with no icons.
	/// </summary>
	public List<CResourceItemData> resourceItems = new List<CResourceItemData>();
	public string titleText;
	public string descText;
	/// <summary>
	/// When true, closing animates claim icons and holds back the result until they finish.
	/// </summary>
	public bool bAnimateClaimIcons;
}
