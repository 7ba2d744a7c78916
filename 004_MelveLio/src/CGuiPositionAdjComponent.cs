/*
 * Stores an original position and returns it shifted by the GUI manager's edge-preserving
 * translation on the flagged axes. It returns the position unchanged when no manager instance
 * exists.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIAGui/GuiPositionAdjustment")]
public class CGuiPositionAdjComponent : MonoBehaviour
{
	private Vector3 m_vOrigPos;
	public bool m_bAdjustVertically = true;
	public bool m_bAdjustHorizontally = true;
	
	public Vector3 Init( Vector3 _vOrigPos )
	{
		m_vOrigPos = _vOrigPos;
		return GetAdjustedPosition();
	}
	
	public Vector3 GetAdjustedPosition()
	{
		if( CGuiManager.Instance != null )
			return CGuiManager.Instance.GetTranslatedPosition( m_vOrigPos, this );
		else
			return m_vOrigPos;
	}
}
