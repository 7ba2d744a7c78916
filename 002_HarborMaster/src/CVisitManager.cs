using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

/// <summary>
/// Keeps the visit of a friend's harbor: the visited player and the help actions done there,
/// which are limited per friend by the global "MaxForeignHarborHelpActions".
/// </summary>
public class CVisitManager : CDralaviaManagerBase
{
	private static CVisitManager s_Instance;

	private CVisitData m_Data = new CVisitData();

	public static CVisitManager Instance
	{
		get { return s_Instance; }
	}

	public Friend visitedPlayer
	{
		get { return m_Data.visitedPlayer; }
		set { m_Data.visitedPlayer = value; }
	}

	public int numHelpActionsDone
	{
		get { return m_Data.numHelpActionsDone; }
	}

	public int maxNumHelpActions
	{
		get { return CRStaticDataManager.Instance.GetMaxForeignHarborHelpActions(); }
	}

	public int numHelpActionsLeft
	{
		get { return Mathf.Clamp(maxNumHelpActions - numHelpActionsDone, 0, maxNumHelpActions); }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}

	public void Clear()
	{
		m_Data = new CVisitData();
	}

	/// <summary>
	/// Takes over the help actions already done in the visited harbor, as the foreign harbor
	/// answer lists them.
	/// </summary>
	public void DeSerialize(CSerializedVisitData _data)
	{
		m_Data.helpProducers.Clear();
		m_Data.numHelpActionsDone = _data.helpActions.Count;
	}

	/// <summary>
	/// Returns whether a help action is left; if not, the dialog saying so is shown on request.
	/// </summary>
	public bool CheckHelpActionLeft(bool _showDialog)
	{
		if (numHelpActionsLeft > 0)
		{
			return true;
		}
		if (_showDialog)
		{
			CDialogHelper.ShowNoHelpActionLeftDialog();
		}
		return false;
	}

	/// <summary>
	/// Counts a help production started in the visited harbor and sends it as a help action with its yield.
	/// </summary>
	public void AddHelpProducer(CForeignHarborProducer _producer)
	{
		m_Data.helpProducers.Add(_producer);
		m_Data.numHelpActionsDone++;
		visitedPlayer.HelpActions = m_Data.numHelpActionsDone;

		if (CMainGUI.currentInstance != null)
		{
			CMainGUI.currentInstance.ShowNumHelpActions(numHelpActionsLeft, maxNumHelpActions);
		}

		CSerializedHelpAction helpAction = new CSerializedHelpAction();
		helpAction.helperID = CUserInfoManager.Instance.userId;
		helpAction.helpedEntityOwnerID = visitedPlayer.Id;
		helpAction.helpedEntityUID = _producer.uid;
		// The help's yield goes with it ("r"); the server pays it to the owner at the owner's next sign-in.
		if (_producer.outTable != null)
		{
			helpAction.resourceItemList = _producer.outTable.GenerateResourceItems();
		}
		CGameServiceManager.Instance.SyncHelpAction(helpAction);
	}
}
