/*
 * Parameters for the login dialog: callback for the result, prefilled credentials and the initial
 * save-data state.
 */
using System;
using Dralavia.Plugins.Alvario;

public class CPortalLoginDialogParams : CLogicParams
{
	//initial Config
	public CDralaviaGenericDelegate<Action<CPortalLoginDialogResult>> delegateDialogResult = null;
	
	public bool allowStoreData = false;
	public string username = string.Empty;
	public string password = string.Empty;
}
