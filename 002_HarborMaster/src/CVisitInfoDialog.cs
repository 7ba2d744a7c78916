using System.Collections.Generic;
using UnityEngine;
using HarborMaster;
using HarborMaster.KPI;

/// <summary>
/// Shown after sign-in when friends visited the harbour: lists the visitors that are on the friend
/// list and the resources the visits earned (already capped by the caller). Closing the dialog with
/// any button adds those resources to the player, once.
/// </summary>
public class CVisitInfoDialog : CGuiLogicBase
{
	private CVisitInfoDialogParams m_Parameters;
	private bool m_ResourcesAdded = false;

	public CVisitInfoDialog()
	{
		Scene = "VisitInfoDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
		m_Parameters = _Params as CVisitInfoDialogParams;
		base.OnParams(_Params);
	}

	public override void OnStart()
	{
		base.OnStart();

		CDralaviaDebug.Assert(m_Parameters != null);

		CGuiVisitInfoFriendsList friendsList = FindElement("FriendsList") as CGuiVisitInfoFriendsList;
		CDralaviaDebug.Assert(friendsList != null);
		friendsList.Init(GetVisitors(), this, FindElement("socialElementsBg") as CGuiImageSliced);

		MelveLio.CGuiResourceList listResources = FindElement("ResList") as MelveLio.CGuiResourceList;
		CDralaviaDebug.Assert(listResources != null);
		for (int i = 0; i < m_Parameters.visitsData.gainedResources.Count; i++)
		{
			listResources.AddResourceIcon(m_Parameters.visitsData.gainedResources[i]);
		}

		PopUp("dialogBG");
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		AddGainedResources();
		CLogicManager.Instance.RemoveLogic(this);
	}

	/// <summary>
	/// Visitors not on the friend list are left out, since only friends have a name and an avatar.
	/// </summary>
	private List<Friend> GetVisitors()
	{
		List<Friend> visitors = new List<Friend>();
		foreach (string visitorId in m_Parameters.visitsData.visitorPlayerIds)
		{
			Friend friend = CFriendsManager.GetInstance().GetFriend(visitorId);
			if (friend != null)
			{
				visitors.Add(friend);
			}
		}
		return visitors;
	}

	private void AddGainedResources()
	{
		if (m_ResourcesAdded)
		{
			return;
		}
		m_ResourcesAdded = true;
		foreach (CResourceItemData gainedResource in m_Parameters.visitsData.gainedResources)
		{
			CPlayerManager.Instance.AdjustResourceAmount(gainedResource.type, gainedResource.amount, true, new CResourceKPI(EKPIReason.REASON_VISIT));
		}
	}
}
