/*
 * Reports only which dialog closed, identified by its identifier string.
 */
using System;
using HarborMaster;


public class CResourcesInfoDialogResult : CLogicResult
{
    public String identifier;
}
