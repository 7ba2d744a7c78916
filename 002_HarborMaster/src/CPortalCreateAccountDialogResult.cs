/*
 * Returns the entered account fields together with the login and data-storing flags.
 */
using System;

using HarborMaster;


public class CPortalCreateAccountDialogResult : CLogicResult
{
    public Boolean loginPressed;
    public Boolean allowStoreData;
    public String username;
    public String password;
    public String email;
}
