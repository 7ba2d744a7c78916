/*
 * Carries what the login bonus dialog shows: a description string and a resource table, created
 * empty, whose rows become icons.
 */
using HarborMaster;

using UnityEngine;

public class CDailyLoginBonusDialogParams : CLogicParams
{
    public HarborMaster.CResourceTable resourceTable = new HarborMaster.CResourceTable();
    private string m_DescriptionText;

    public CDailyLoginBonusDialogParams()
    {
    }

    public string DescriptionText { 
		get { return m_DescriptionText; } 
		set { m_DescriptionText = value; }
	}

}
