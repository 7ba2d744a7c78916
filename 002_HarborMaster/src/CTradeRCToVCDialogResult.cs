/*
 * Reports the identifier, the yes answer, and both amounts from the trade dialog.
 */
using System;

using HarborMaster;
using Dralavia;


public class CTradeRCToVCDialogResult : CLogicResult
{
    public String identifier;
    public Boolean yesPressed;
    public Int32 rcAmount;
    public Int32 vcAmount;
}
