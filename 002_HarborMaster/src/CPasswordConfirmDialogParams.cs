/*
 * Configures a confirmation dialog with texts, a yes-button label, opaque user data and a result
 * delegate; the result carries the entered password and whether yes was pressed.
 */
using System;

using HarborMaster;
using Dralavia;


public class CPasswordConfirmDialogParams : CLogicParams
{
    public Object userData = null;

    public String titleText = null;
    public String subDescText = null;
    public String descText = null;

    public String yesButtonText = null;

    public CDralaviaGenericDelegate<Action<CPasswordConfirmDialogResult>> delegateDialogResult = null;
}

public class CPasswordConfirmDialogResult : CLogicResult
{
    public String passwordEntered = null;
    public Boolean yesPressed = false;
}
