/// <summary>
/// CRCBuyRequestDialog:
/// A generic yes/no dialog that asks the player whether he wants to pay a certain 
/// amount of real cash for something.
/// </summary>
public class CRCBuyRequestDialog : CGuiLogicBase
{
    /// <summary>
    /// Set by OnParams and dereferenced in OnStart and in both button branches; OnStart asserts
    /// that it is not null.
    /// </summary>
    protected CRCBuyRequestDialogParams m_Parameters;

    /// <summary>
    /// Optional callback; it receives the result only when it is non-null and reports Valid, and it
    /// is called before the dialog is removed.
    /// </summary>
    public CDralaviaGenericDelegate<System.Action<CRCBuyRequestDialogResult>> delegateDialogResult;

    public CRCBuyRequestDialog()
	{
		Scene = "RCBuyRequestDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
        // The cast gives null for any other parameter type, which the assert in OnStart then
        // catches.
        CRCBuyRequestDialogParams parms = _Params as CRCBuyRequestDialogParams;
        m_Parameters = parms;
		base.OnParams(_Params);
	}

	public override void OnStart()
	{
		base.OnStart ();

        CDralaviaDebug.Assert(m_Parameters != null);

        CGuiTextBox titleLabel = FindElement ("TB_Title") as CGuiTextBox;
		CDralaviaDebug.Assert (titleLabel != null);
        // The title and description are resolved from loca ids together with their format
        // arguments; both argument arrays default to empty.
        titleLabel.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get (m_Parameters.titleLocaId, m_Parameters.TitleLocaParams);

		CGuiTextBox descriptionLabel = FindElement ("TB_Info") as CGuiTextBox;
		CDralaviaDebug.Assert (descriptionLabel != null);
        descriptionLabel.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_Parameters.descLocaId, m_Parameters.DescriptionLocaParams);
			
		CGuiTextBox priceLabel = FindElement ("TB_Icon") as CGuiTextBox;
		CDralaviaDebug.Assert (priceLabel != null);
        // The price is shown as the raw rc integer, with no formatting.
        priceLabel.Text = m_Parameters.rc.ToString();
			
		CGuiButton yesButton = FindElement ("GuiButton_Yes") as CGuiButton;
        CDralaviaDebug.Assert (yesButton != null);
        // Each button's caption is the child text box named "TB", and its text comes from the yes
        // or no loca id in the parameters.
        CGuiTextBox yesButtonLabel = CUnityUtils.FindScript<CGuiTextBox>(yesButton.gameObject, "TB");
        CDralaviaDebug.Assert (yesButtonLabel != null);
        yesButtonLabel.LocaId = m_Parameters.yesButtonLocaId;
			
		CGuiButton noButton = FindElement ("GuiButton_No") as CGuiButton;
        CDralaviaDebug.Assert (noButton != null);
        CGuiTextBox noButtonLabel = CUnityUtils.FindScript<CGuiTextBox>(noButton.gameObject, "TB");
        CDralaviaDebug.Assert (noButtonLabel != null);
        noButtonLabel.LocaId = m_Parameters.noButtonLocaId;
		
		// The popup is opened only after every label has been filled.
		PopUp ("dialogBG");
	}

	public override CLogicResult OnRemove()
	{
		CLogicResult result = base.OnRemove ();
		
		return result;
	}
		
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

        // Only "BtnYes" counts as yes; every other event identifier is treated as no.
        if (_EventIdentifier == "BtnYes")
		{
            CDralaviaDebug.Log("CRCBuyRequestDialog: Yes pressed.");
            CRCBuyRequestDialogResult returnResult = new CRCBuyRequestDialogResult();
            returnResult.identifier = m_Parameters.identifier;
			returnResult.yesPressed = true;
			// rcPrice is filled only on yes, so a no result keeps the default value of the field.
			returnResult.rcPrice = m_Parameters.rc;
			Result = returnResult;
            if (delegateDialogResult != null) {
                if (delegateDialogResult.Valid) {
                    // Result was assigned just above, so the callback receives that same object.
                    delegateDialogResult.Invoke((CRCBuyRequestDialogResult)Result);
                }
            }
            // Removal follows the callback, so the callback runs while this dialog is still
            // registered.
            CLogicManager.Instance.RemoveLogic(this);
        } else {
            CDralaviaDebug.Log("CRCBuyRequestDialog: No pressed.");
			CRCBuyRequestDialogResult returnResult = new CRCBuyRequestDialogResult();
			returnResult.identifier = m_Parameters.identifier;
            returnResult.yesPressed = false;
            Result = returnResult;
			if (delegateDialogResult != null) {
				if (delegateDialogResult.Valid) {
					delegateDialogResult.Invoke((CRCBuyRequestDialogResult)Result);
				}
			}
				
			CLogicManager.Instance.RemoveLogic(this);
        }
	}
}

/// <summary>
/// Parameters for CRCBuyRequestDialog; identifier is copied into the result so a caller can tell
/// which request was answered.
/// </summary>
public class CRCBuyRequestDialogParams : CLogicParams {
  public string identifier;
  public object userData;

  /// <summary>
  /// Default loca ids for the title and the yes/no captions, used unless the caller sets others.
  /// </summary>
  public int titleLocaId = 10110;
  public object[] TitleLocaParams = new object[0];
  public int descLocaId;
  public object[] DescriptionLocaParams = new object[0];
  public int yesButtonLocaId = 10062;
  public int noButtonLocaId = 10063;
  /// <summary>
  /// Price that the dialog displays and that it returns as rcPrice when yes is pressed.
  /// </summary>
  public int rc;

  public CRCBuyRequestDialogParams() {
  }
}
