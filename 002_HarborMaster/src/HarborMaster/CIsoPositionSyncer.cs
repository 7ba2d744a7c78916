/*
 * Keeps a GUI element over a point in the world. While syncEnabled is set, Update calls Sync each
 * frame. Sync takes the entity's claim position, or the fixed syncToPosition when no entity is
 * set, converts it to GUI space and writes it as the local position with z set to zero.
 */
using UnityEngine;
using Dralavia;
using HarborMaster.Gui;

namespace HarborMaster
{
public class CIsoPositionSyncer : MonoBehaviour
{
	[HideInInspector]
	public CEntity syncToEntity = null;

	[HideInInspector]
	public Vector3 syncToPosition = new Vector3();

	public bool syncEnabled = true;
	
	public void Update()
	{
		if (syncEnabled == true)
		{
			this.Sync();
		}
	}

	public void Sync()
	{
		Vector3 syncPosition;
        
		// Prefer syncToEntity, but use syncToPosition as fallback
		if (syncToEntity != null)
		{
			syncPosition = syncToEntity.Visual.GetClaimPosition();
		}
		else
		{
			syncPosition = syncToPosition;
		}

        // Convert the world position into Gui space
        Vector2 newPosition = CGuiHelper.WorldToGuiPosition(syncPosition);
		transform.localPosition = new Vector3(newPosition.x, newPosition.y, 0);
    }
}
	
}
