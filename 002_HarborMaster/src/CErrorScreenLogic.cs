using UnityEngine;

using HarborMaster;
using HarborMaster.KPI;

/// <summary>
/// This logic is for situations in which the game encounters errors that it cannot recover from. 
/// It gives the player the option to exit the game and ask for help if the issue cannot be resolved via a restart.
/// </summary>
internal sealed class CErrorScreenLogic : CGuiLogicBase
{	
	private CErrorScreenParams m_Params = null;

	public CErrorScreenLogic()
	:base()
	{
		Scene = "ErrorScreen";
	}

	public override void OnParams(CLogicParams _params)
	{
		base.OnParams(_params);
		m_Params = _params as CErrorScreenParams;
	}

	public override void OnLoad()
	{
		base.OnLoad();
		// Blocks the logic manager from loading so other logics cannot run over this fatal screen;
		// it is unblocked only just before the game exits.
		CLogicManager.Instance.BlockManager(true);
	}

	public override void OnStart()
	{
		base.OnStart();

		// Falls back to the localized default advice when no advice text is given; the details are
		// always appended after a blank line.
		string adviceText = (m_Params.adviceText == null) ? CDralaviaLocaManager.GetInstance().Get(11201) : m_Params.adviceText;
		string detailsText = m_Params.detailsText;

		string displayText = adviceText;
		displayText += "\n\n" + detailsText;

		CGuiTextBox textfield = FindElement("TB_ErrorText") as CGuiTextBox;
		textfield.Text = displayText;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		PostUpdate();
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		switch(_EventIdentifier)
		{
		case "BtnReload":
			// Without the external interface, the button does nothing and the manager stays
			// blocked.
			if(CExternalInterfaceManager.Instance != null)
			{
				CLogicManager.Instance.BlockManager(false);
				CExternalInterfaceManager.Instance.ExitGame();
			}
			break;
		}
	}
}
