/*
 * Passes only a title string, null by default, into logic.
 */
using System;

using HarborMaster;


internal sealed class CP31DebugInputParams : CLogicParams {
    public String titleText = null;
}
