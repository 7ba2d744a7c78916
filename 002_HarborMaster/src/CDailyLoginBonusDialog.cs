/*
 * Shows a popup with a description and a list of resource icons, both taken from the params object
 * passed in before start. OnParams keeps that object as bo, and OnStart reads it, so OnParams has
 * to run first. OnStart opens the popup, clears the title, fills the description text box and adds
 * icons from the params' resource table. Every button release goes through OnButtonPressed, where
 * the exit, background-close and finish buttons all remove this logic from the logic manager.
 */
using System;
using HarborMaster;
using UnityEngine;

using Object = UnityEngine.Object;

public class CDailyLoginBonusDialog : CGuiLogicBase
{
	public CDailyLoginBonusDialog() { Scene = "DailyBonusDialog"; }

	private CDailyLoginBonusDialogParams bo;

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);

        // The cast gives null for params of any other type, and OnStart reads bo without a check,
        // so the params are expected to be a CDailyLoginBonusDialogParams.
        bo = _Params as CDailyLoginBonusDialogParams;
	}

    public override void OnStart()
	{
		PopUp("HarborShopBG");

		base.OnStart();

		//##############################
		// set data
		CGuiTextBox tbText = FindElement("TB_HarborShopTitel") as CGuiTextBox;
		CDralaviaDebug.Assert (tbText != null);

        //##############################
        // set data
		tbText.Text = string.Empty;

        tbText = FindElement("TB_MainQuestText") as CGuiTextBox;
        CDralaviaDebug.Assert(tbText != null);
        tbText.Text = bo.DescriptionText;

        MelveLio.CGuiResourceList resListMissingForPurchase = FindElement("ResListMissing") as MelveLio.CGuiResourceList;
			CDralaviaDebug.Assert(resListMissingForPurchase != null);

        // One icon is added per table row, in row order; an empty table leaves the list without
        // icons.
        for (int resIndex = 0; resIndex < bo.resourceTable.GetNumRows(); ++resIndex)
        {
            CResourceTable.CTableRow row = bo.resourceTable.GetRow(resIndex);
            resListMissingForPurchase.AddResourceIcon(row);
        }
	}



    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        OnButtonPressed(_EventIdentifier);
    }

	public override void OnEnd()
	{
		base.OnEnd();
	}

    //========================================================================
    //##############################
    // mouse handler
    private void OnButtonPressed(string _EventIdentifier)
    {
        switch (_EventIdentifier)
        {

            case "BtnExit":
            case "BtnBGClose":
                {
                    CLogicManager.Instance.RemoveLogic(this);
                    break;
                }
            // Finishing closes the dialog the same way the exit buttons do.
            case "Btn_FinishQuest":
                {
                    CLogicManager.Instance.RemoveLogic(this);
                    break;
                }
            default:
                {
                    break;
                }

        }

    }
}
