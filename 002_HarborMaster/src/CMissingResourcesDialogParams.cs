/*
 * Carries the table of missing resources and a construction check result used as the dialog mode.
 */
using HarborMaster;


public class CMissingResourcesDialogParams : CLogicParams
{
    public CResourceTable missingResources;
    public CanConstructResult dialogMode;
}
