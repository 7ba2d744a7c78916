/// <summary>
/// Shows a cost and a description taken from BuyParameters on the "UpgradeInfo" scene and reports
/// whether the player chose to buy. OnParams stores the parameters, and OnStart fills the two text
/// boxes from them. Releasing any button ends the dialog: "BtnBuy" yields a successful BuyResult,
/// and every other event yields an unsuccessful one. In both cases the PrepareResult hook receives
/// the same flag before the logic removes itself.
/// </summary>
public class CRBuyDialog : CGuiLogicBase {
  protected BuyParameters m_Parameters;
  private CGuiTextBox m_CostsTextBox;
  private CGuiTextBox m_DescriptionTextBox;
  public bool m_bBuySuccessfull;

  public CRBuyDialog() {
    Scene = "UpgradeInfo";
  }

  public override void OnParams(CLogicParams _Params) {
    // The cast gives null for any other parameter type; OnStart then leaves both text boxes
    // unfilled.
    BuyParameters parms = _Params as BuyParameters;
    m_Parameters = parms;
    base.OnParams(_Params);
  }

  public override void OnStart() {
    base.OnStart();
    m_CostsTextBox = FindElement("TB_Costs") as CGuiTextBox;
    m_DescriptionTextBox = FindElement("TB_UpgradeDescription") as CGuiTextBox;
    if (m_Parameters != null) {
      m_CostsTextBox.Text = m_Parameters.VCCosts.ToString();
      m_DescriptionTextBox.LocaId = m_Parameters.descriptionLocaId;
    }
  }

  public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier) {
    base.OnGuiButtonReleased(_Button, _EventIdentifier);

    if (_EventIdentifier == "BtnBuy") {
      BuyResult dialogResult = new BuyResult ();
      dialogResult.m_Successfull = true;
      Result = dialogResult;
      // Hook for subclasses; it runs after Result is set and before removal, so it can still read
      // or extend the result.
      PrepareResult(true);
      CLogicManager.Instance.RemoveLogic(this);
    } else {
      BuyResult dialogResult = new BuyResult ();
      dialogResult.m_Successfull = false;
      Result = dialogResult;
      PrepareResult(false);
      CLogicManager.Instance.RemoveLogic(this);
    }
  }

  protected virtual void PrepareResult(bool b) {}
}
