/*
 * Parameters for the create-account dialog: initial field texts and store-data state, plus an
 * optional callback that receives the result.
 */
using System;
using Dralavia.Plugins.Alvario;

public class CPortalCreateAccountDialogParams : CLogicParams
{
	public string username = string.Empty;
	public string password = string.Empty;
	public string email = string.Empty;
	public bool allowStoreData = false;

	public CDralaviaGenericDelegate<Action<CPortalCreateAccountDialogResult>> delegateDialogResult = null;
}
