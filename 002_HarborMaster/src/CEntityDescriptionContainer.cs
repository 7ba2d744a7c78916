/*
 * Holds an entity description id and fetches the matching description from the factory on first
 * access, then caches it. The typed accessors cast that description and yield null when it is of
 * the other kind.
 */
using UnityEngine;

// Container for a description and a unique id
public class CEntityDescriptionContainer
{
	public CEntityDescriptionContainer( int _id )
	{
		m_Id = _id;
	}
	
	public CEntityDescriptionContainer( CEntityDescription _Description )
	{
		m_Description = _Description;
		m_Id = m_Description.GetId();
	}
	
	public int Id
	{
		get
		{
			return( m_Id );
		}
	}

	public CRTypes.EEntityIdMask GetEntityType()
	{
		return( CRTypes.GetEntityTypeFromId( m_Id ) );
	}

	public CEntityDescription Description
	{
		get
		{
			// This branch is reached only through the id constructor; a null factory result is not
			// cached, so it is fetched again on the next access.
			if( m_Description == null )
			{
				m_Description = CEntityFactory.Instance.GetDescription( m_Id );
			}
			
			return( m_Description );
		}
	}

	public CEntityDescriptionStationary StationaryDescription
	{
		get
		{
			return( Description as CEntityDescriptionStationary );
		}
	}
	
	public CEntityDescriptionShip ShipDescription
	{
		get
		{
			return( Description as CEntityDescriptionShip );
		}
	}
	
	private int m_Id;
	private CEntityDescription m_Description = null;
}
