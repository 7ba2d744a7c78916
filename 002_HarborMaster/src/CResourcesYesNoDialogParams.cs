/*
 * Sets up a yes/no dialog with title, description and resource table; its delegate receives a
 * result holding the identifier and the answer.
 */
using System;
using HarborMaster;
using Dralavia;


public class CResourcesYesNoDialogParams : CLogicParams
{
    public CDralaviaGenericDelegate<Action<CResourcesYesNoDialogResult>> delegateDialogResult = null;

    public String titleText;
    public String descText;
    public CResourceTable resources;
}

public class CResourcesYesNoDialogResult : CLogicResult
{
    public String identifier;
    public Boolean yesPressed;
}
