using System.Collections.Generic;
using UnityEngine;
using HarborMaster;

/// <summary>
/// Takes the player to a building of the given description id: the camera moves to the first one
/// the harbour holds, and with none placed the building shop opens on it. It has no screen and
/// removes itself right after starting.
/// </summary>
public class CLogicFocusBuilding : CLogic
{
	private CLogicFocusBuildingParams m_Parameters;

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_Parameters = _Params as CLogicFocusBuildingParams;
	}

	public override void OnStart()
	{
		base.OnStart();

		List<CEntityStationary> buildings = CEntityManager.Instance.FindStationaries(m_Parameters.buildingId, 0);
		if (buildings.Count > 0)
		{
			CCamera2DSmooth.Instance.SetCameraPosition(buildings[0].Visual.transform.position);
		}
		else
		{
			CShopMenuScrollToBuildingParams shopParams = new CShopMenuScrollToBuildingParams();
			shopParams.uid = m_Parameters.buildingId;
			CLogicQueueManager.Instance.QueueLogic<CGuiShopMenu>(shopParams);
		}

		CLogicManager.Instance.RemoveLogic(this);
	}
}

/// <summary>
/// Description id of the building to take the player to.
/// </summary>
public class CLogicFocusBuildingParams : CLogicParams
{
	public int buildingId;
}
