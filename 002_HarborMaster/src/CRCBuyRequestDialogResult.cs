/*
 * Reports the dialog identifier, the yes answer, and the rcPrice value shown.
 */
using HarborMaster;

public class CRCBuyRequestDialogResult : CLogicResult
{
    public string identifier;
    public bool yesPressed;
    public int rcPrice;
}
