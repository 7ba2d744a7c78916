/*
 * Returns the text entered, the dialog identifier, and whether input was canceled.
 */
using System;

using HarborMaster;

public class CInputDialogResult : CLogicResult
{
    public String identifier;
    public Boolean canceledInput;
    public String input;
}
