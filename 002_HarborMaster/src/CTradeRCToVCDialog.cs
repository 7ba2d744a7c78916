using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

/// <summary>
/// Trades real currency for virtual currency at the "vc" rate of the global "RCExchangeRates".
/// The player picks the RC amount (at least 1) with BtnPlus/BtnMinus; BtnYes reports the trade
/// only when the player holds that much RC, otherwise the lacking resources dialog is shown and
/// this dialog stays open. Every other button reports No. The caller applies the result.
/// </summary>
public class CTradeRCToVCDialog : CGuiLogicBase
{
	public CDralaviaGenericDelegate<System.Action<CTradeRCToVCDialogResult>> delegateDialogResult;

	private int m_RCAmount = 1;
	private CGuiTextBox m_RCTextBox;
	private CGuiTextBox m_VCTextBox;

	public CTradeRCToVCDialog()
	{
		Scene = "TradeRCToVCDialog";
	}

	public int RCAmount
	{
		get { return m_RCAmount; }
	}

	/// <summary>
	/// VC the chosen RC amount buys, rounded to the nearest whole coin.
	/// </summary>
	public int VCAmount
	{
		get
		{
			float exchangeRate = 0f;
			CRStaticDataManager.Instance.GetRCExchangeRate(CRTypes.EResourceType.VC, out exchangeRate);
			return Mathf.RoundToInt((float)m_RCAmount * exchangeRate);
		}
	}

	public override void OnStart()
	{
		base.OnStart();

		m_RCTextBox = FindElement("TB_RC") as CGuiTextBox;
		CDralaviaDebug.Assert(m_RCTextBox != null);
		m_VCTextBox = FindElement("TB_VC") as CGuiTextBox;
		CDralaviaDebug.Assert(m_VCTextBox != null);
		UpdateAmountTexts();

		PopUp("dialogBG");
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnPlus")
		{
			m_RCAmount++;
			UpdateAmountTexts();
		}
		else if (_EventIdentifier == "BtnMinus")
		{
			m_RCAmount = Mathf.Max(1, m_RCAmount - 1);
			UpdateAmountTexts();
		}
		else if (_EventIdentifier == "BtnYes")
		{
			CResourceTable price = new CResourceTable();
			price.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, m_RCAmount));
			CResourceTable lackingResources = CPlayerManager.Instance.CheckResources(price);
			if (lackingResources.HasRows())
			{
				CDialogHelper.ShowLackingResourcesDialog(lackingResources);
				return;
			}
			SendResult(true);
		}
		else
		{
			SendResult(false);
		}
	}

	private void SendResult(bool _yesPressed)
	{
		CTradeRCToVCDialogResult result = new CTradeRCToVCDialogResult();
		result.identifier = Identifier;
		result.yesPressed = _yesPressed;
		if (_yesPressed)
		{
			result.rcAmount = m_RCAmount;
			result.vcAmount = VCAmount;
		}
		Result = result;
		if (delegateDialogResult != null && delegateDialogResult.Valid)
		{
			delegateDialogResult.Invoke(result);
		}
		CLogicManager.Instance.RemoveLogic(this);
	}

	private void UpdateAmountTexts()
	{
		if (m_RCTextBox != null)
		{
			m_RCTextBox.Text = m_RCAmount.ToString();
		}
		if (m_VCTextBox != null)
		{
			m_VCTextBox.Text = VCAmount.ToString();
		}
	}
}
