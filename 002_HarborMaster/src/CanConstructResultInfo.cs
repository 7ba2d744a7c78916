/*
 * Carries a construction check result with the lacking resources. The missing building's id and
 * stage default to -1.
 */
using UnityEngine;

public class CanConstructResultInfo
{
	public CanConstructResult result;
	public HarborMaster.CResourceTable lackingResources;
	
	public int missingBuildingId = -1;
	public int missingBuildingStage = -1;
	
	
	public CanConstructResultInfo (CanConstructResult _result)
	{
		result = _result;
	}

	public CanConstructResultInfo (CanConstructResult _result, HarborMaster.CResourceTable _lackingResources)
	{
		result = _result;
		lackingResources = _lackingResources;
	}
}
