/*
 * Returns the entered credentials plus whether login was pressed and storing allowed.
 */
using System;

using HarborMaster;

public class CPortalLoginDialogResult : CLogicResult
{
    public Boolean loginPressed;
    public Boolean allowStoreData;
    public String username;
    public String password;
}
