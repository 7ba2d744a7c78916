/*
 * Carries the inputs for placing one stationary entity (position, garage entity, description) plus
 * optional callbacks. Each Trigger method calls its callback only when one is set and passes this
 * object back.
 */
using System;
using UnityEngine;
using HarborMaster;


public class CSpawnStationaryParams
{
	public SGridPos Pos = SGridPos.Invalid;
	public HarborMaster.CGarageEntity GarageEntity = null;
	public CEntityDescriptionStationary Description = null;
	public System.Action<CEntityStationary, CSpawnStationaryParams> OnSuccess;
	public System.Action<CSpawnStationaryParams> OnAbort;

	public void TriggerOnSuccess(CEntityStationary _stationary)
	{
		if (OnSuccess != null) OnSuccess(_stationary, this);
	}

	public void TriggerOnAbort()
	{
		if (OnAbort != null) OnAbort(this);
	}
}
