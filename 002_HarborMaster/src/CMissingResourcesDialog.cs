/*
 * A modal dialog explaining why something could not be built, driven by the CanConstructResult in
 * its params. OnStart fills in the title and info text for that mode and shows the link button
 * only when energy is lacking. It then pops up and sorts every missing resource row into one of
 * two icon lists. Any button release closes the dialog; in energy mode the link button also opens
 * the refill-energy dialog on CMainGUI.
 */
using UnityEngine;
using HarborMaster;

public class CMissingResourcesDialog : CGuiLogicBase
{
	/// <summary>
	/// Set in OnParams by an as-cast, so params of another type leave it null and trip the assert
	/// in OnStart.
	/// </summary>
	protected CMissingResourcesDialogParams m_Parameters;
	
	public CMissingResourcesDialog()
	{
		Scene = "MissingResourcesDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
		m_Parameters = _Params as CMissingResourcesDialogParams;
		base.OnParams(_Params);
	}

	public override void OnStart()
	{
		base.OnStart();
		
		CDralaviaDebug.Assert(m_Parameters != null);
		
		CGuiElement link = FindElement("GuiButton_Link");
		
		CGuiTextBox TB_Link = FindElement("TB_Link") as CGuiTextBox;
		CDralaviaDebug.Assert(TB_Link != null);
		
		CGuiTextBox headline = FindElement("TB_smallDialogTitel") as CGuiTextBox;
		CDralaviaDebug.Assert(headline != null);
		
		CGuiTextBox info = FindElement("TB_Info") as CGuiTextBox;
		CDralaviaDebug.Assert(info != null);
		
		// Any mode other than the two handled here throws, after the elements are looked up but
		// before the dialog pops up.
		switch(m_Parameters.dialogMode)
		{
			case CanConstructResult.NotEnoughResources:
				link.Enabled = false;
				link.RenderActive = false;

				headline.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000);
				
				// Builds an "amount name" piece for each row. Rows of 5 and 3 units give "5 A, 3
				// B", where A and B are the localized resource names, and that string becomes the
				// parameter of the info text.
				string[] missingList = new string[m_Parameters.missingResources.GetNumRows()];
				for (int i = 0; i < m_Parameters.missingResources.GetNumRows(); ++i)
				{
					CResourceTable.CTableRow row = m_Parameters.missingResources.GetRow(i);
					missingList[i] = row.amount + " " + CSingleton<CDralaviaLocaManager>.GetInstance().Get(CRTypes.GetLocaIdForResource(row.type));
				}
				
				string missingStr = string.Join(", ", missingList);
				info.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10002, missingStr);
				break;

			case CanConstructResult.NotEnoughEnergy:
				link.Enabled = true;
				link.RenderActive = true;
				
				headline.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000);
				info.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10007);
				
				TB_Link.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(59);
				break;
				
			default:
				throw new GameLogicException("Unsupported mode for CMissingResourcesDialog: " + m_Parameters.dialogMode);
		}
		
		PopUp("dialogBG");
		
		MelveLio.CGuiResourceList resListMissing = FindElement("ResListMissing") as MelveLio.CGuiResourceList;
		MelveLio.CGuiResourceList resListMissingRC = FindElement("ResListMissing_02") as MelveLio.CGuiResourceList;

		// This loop runs in both modes, so missingResources must be set even for the energy case.
		// VC and RC rows go to the second list and every other type to the first.
		for (int i = 0; i < m_Parameters.missingResources.GetNumRows(); ++i)
		{
			CResourceTable.CTableRow row = m_Parameters.missingResources.GetRow(i);
			if (row.type == CRTypes.EResourceType.VC || row.type == CRTypes.EResourceType.RC)
			{
				resListMissingRC.AddResourceIcon(row);
			}
			else
			{
				resListMissing.AddResourceIcon(row);
			}
		}
	}
	
	public override CLogicResult OnRemove()
	{
		return base.OnRemove();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		if (_EventIdentifier == "BtnOk")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnLink")
		{
			switch(m_Parameters.dialogMode)
			{
				case CanConstructResult.NotEnoughEnergy:
					// The dialog is removed before the refill dialog is requested. In resource
					// mode the link button is hidden, and this switch does nothing for that mode.
					CLogicManager.Instance.RemoveLogic(this);
					CMainGUI.currentInstance.ShowRefillEnergyWithRCDialog();
					break;
			}
		}
		else if (_EventIdentifier == "BtnExit")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnBGClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
