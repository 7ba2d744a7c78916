using UnityEngine;
using HarborMaster;


/// <summary> This building can be used as a base for cargo ships to usually dock on it and do stuff </summary>
public class CEntityDockableBuilding : CEntityBuilding
{
	/// <summary> Which ship sizes are allowed to dock here. </summary>
	public CRTypes.EShipSize allowedShipSizeMask;
	
	/// <summary> Which ship types are allowed to dock here. </summary>
	public CRTypes.EShipType allowedShipTypeMask;

	private CEntityShip m_dockedShip;
	
	/// <summary> The ship currently docked here. </summary>
	public CEntityShip dockedShip
	{
		get
		{
			return( m_dockedShip );
		}
		set
		{
			m_dockedShip = value;
		}
	}
	
	/// <summary> When an approaching ship wants it's next spot, this is the actual place to go for it if it is in a approaching state. </summary>
	public SGridPos GetApproachingPosition()
	{
		// Visit point 1 is where the ship waits; visit point 0 is the berth.
		return( VisualStationary.GetVisitPoint( 1 ) );
	}
	
	/// <summary> The position where a ship is actually docked. </summary>
	public SGridPos GetDockingPosition()
	{
		return( VisualStationary.GetVisitPoint( 0 ) );
	}
	
	public override bool IsCurrentlySelectable()
	{
		return
			IsFree()
			&&
			base.IsCurrentlySelectable()
			;
	}
	
	public bool IsAllowedToDock( CEntityShip _ship )
	{
		return( IsAllowedToDock( _ship.shipSize, _ship.shipType ) );
	}
	
	public bool IsAllowedToDock( CRTypes.EShipSize _size, CRTypes.EShipType _type )
	{
		// Both masks must share a bit with the ship: size and type are each bit flags.
		return( ( ( int )( allowedShipSizeMask & _size ) > 0 ) && ( int )( allowedShipTypeMask & _type ) > 0 );
	}
	
	/// <summary> Is it free or is a ship docked here. </summary>
	public bool IsFree()
	{
		// Under construction or upgrading counts as occupied even with no ship docked.
		return
			!IsDuringConstruction()
			&&
			!IsUpgrading()
			&&
			m_dockedShip == null
			;
	}
	
	public override string ToStringDetailed()
	{
		string s = base.ToStringDetailed();
		if( m_dockedShip != null )
		{
			s += " docked: "+m_dockedShip.uid;
		}
		return( s );
	}
}
