/*
 * Configures a dialog: identifier, a two-string callback, title and description text ids with
 * format arguments, a scene defaulting to InputDialogPopup, and button text/id pairs.
 */
using System;
using System.Collections.Generic;

using HarborMaster;
using Dralavia;


public class CMultiChoiceDialogParams : CLogicParams
{
    public String m_Identifier = null;
    public Action<string, string> DialogCallback = null;

    public Int32 m_TitleLocaId;
    public Object[] m_TitleLocaParams = null;

    public Int32 m_DescLocaId;
    public Object[] m_DescriptionLocaParams = null;

    public String m_Scene = "InputDialogPopup";

    public KeyValuePair<string, Int32>[] m_ButtonTexts = null;
}
