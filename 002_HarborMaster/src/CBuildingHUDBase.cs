using UnityEngine;



/// <summary>
/// Base for HUDs that follow a stationary on the grid.
/// </summary>
public class CBuildingHUDBase : CGuiLogicBase
{
	private CVisualStationary m_Stationary;
	private SGridPos m_GridPos = SGridPos.Invalid;
	private bool m_Flipped;



	/// <summary>
	/// Updates the cached stationary.
	/// </summary>
	/// <param name='_stationary'>
	/// The stationary to cache, or null to clear it.
	/// </param>
	/// <returns>
	/// True if the cached stationary or any of its cached fields changed.
	/// </returns>
	public bool UpdateStationary(CVisualStationary _stationary)
	{
		bool wasDirty = false;
		
		if (_stationary == null)
		{
			m_Stationary = null;
			wasDirty = false;
		}
		else if (_stationary != m_Stationary || _stationary.Flipped != m_Flipped || _stationary.GridPosition != m_GridPos)
		{
			wasDirty = true;
			m_Stationary = _stationary;
			m_Flipped = _stationary.Flipped;
			m_GridPos = _stationary.GridPosition;
		}
		
		return wasDirty;
	}
}
