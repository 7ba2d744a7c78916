/*
 * Reports which dialog answered, by identifier, and whether yes was pressed.
 */
using System;

using HarborMaster;


public class CYesNoDialogResult : CLogicResult
{
    public String identifier;
    public Boolean yesPressed;
}
