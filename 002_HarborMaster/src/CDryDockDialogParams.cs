/*
 * Parameter holders passed into dialog logic: a title with a dry dock, a bare integer, or an
 * integer with a dry dock.
 */
using System;

using HarborMaster;


internal sealed class CDryDockInputParams : CLogicParams
{
    public String titleText;
    public CEntityDryDock dryDock;
}

internal sealed class CValueParams : CLogicParams
{
    public Int32 value;
}

internal sealed class CDryDockValueParams : CLogicParams
{
    public Int32 value;
    public CEntityDryDock dryDock;
}
