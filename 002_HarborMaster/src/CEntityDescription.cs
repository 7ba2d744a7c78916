/*
 * Base description of an entity type, filled from an XML node's attributes and its producer child
 * elements. FromXmlNode reads the class id first and rejects it unless the factory has registered
 * that type. It then reads the optional attributes, leaving each field at its default when the
 * attribute is absent. Producer descriptions are kept both in document order and keyed by type id,
 * so they can be looked up by generic producer type. Any exception raised while parsing is
 * rethrown as a FormatException that carries the node's XML.
 */
using System;
using System.Collections.Generic;


public abstract class CEntityDescription
{
	public int m_Id;
	public string m_Name;
	public string m_ShopCategory;
	public int m_LocaId;
	public int m_ClassId;
	public int m_DescriptionLocaId;
	public bool IsPremium;
	public bool IsNPC;
	
	/// <summary>
	/// Stays null when the node has no producer children, and the dictionary below stays null as
	/// well in that case.
	/// </summary>
	private CProducerDescription[] m_Producers;
	protected Dictionary<int, CProducerDescription> m_ProducersByType;
	
	public CProducerDescription[] Producers
	{
		get
		{
			return( m_Producers );
		}
	}
	
	public int GetId()
	{
		return( m_Id );
	}
	
	/// <summary>
	/// Maps the producer class to its factory type id and returns null when no producer of that
	/// type was declared.
	/// </summary>
	public CProducerDescription GetProducerDescription<T>() 
		where T : CRProducerBase
	{
		int typeId = CEntityFactory.GetTypeId( typeof( T ) );
		return( GetProducerDescriptionByTypeId( typeId ) );
	}
	
	public CProducerDescription GetProducerDescriptionByTypeId( int _typeId )
	{
		// This guard covers descriptions that were parsed without any producer elements.
		if( m_ProducersByType != null )
		if( m_ProducersByType.ContainsKey( _typeId ) )
		{
			return( m_ProducersByType[ _typeId ] );
		}
		return( null );
	}

	public virtual void FromXmlNode( Dralavia.Xml.XmlNode _Node )
	{
		Dralavia.Xml.XmlNode node;
		Dralavia.Xml.XmlAttributeCollection xmlAttributes = _Node.Attributes;
		
		try
		{
			Dralavia.Xml.XmlNode classIdNode = xmlAttributes.GetNamedItemSafe( "classid" );
			m_ClassId = CEntityFactory.GetTypeId( classIdNode.InnerText );
			
			// An unregistered class id aborts parsing, and the catch below turns this into a
			// FormatException.
			if( !CEntityFactory.Instance.IsTypeRegistered( m_ClassId ) )
			{
				throw new HarborMaster.GameConfigException( "classid '" + classIdNode.InnerText + "' is not a registered type!" );
			}

			node = xmlAttributes.GetNamedItem( "shopCategory" );
			if( node != null )
			{
				m_ShopCategory = node.InnerText;
			}
			
			node = xmlAttributes.GetNamedItem( "premium" );
			if( node != null )
			{
				// bool.Parse accepts only "true" or "false" in any letter case; any other text
				// throws and is wrapped below.
				IsPremium = bool.Parse( node.InnerText );
			}

			node = xmlAttributes.GetNamedItem( "npc" );
			if( node != null )
			{
				IsNPC = bool.Parse( node.InnerText );
			}

			node = xmlAttributes.GetNamedItem( "name" );
			if( node != null )
			{
				m_Name = node.InnerText;
			}

			node = xmlAttributes.GetNamedItem( "id" );
			if( node != null )
			{
				m_Id = Convert.ToInt32( node.InnerText );
			}

			node = xmlAttributes.GetNamedItem( "locaid" );
			if( node != null )
			{
				m_LocaId = Convert.ToInt32( node.InnerText );
			}
			
			node = xmlAttributes.GetNamedItem( "locaDescriptionid" );
			if( node != null )
			{
				m_DescriptionLocaId = Convert.ToInt32( node.InnerText );
			}

			Dralavia.Xml.XmlNodeList list = ( _Node as Dralavia.Xml.XmlElement ).GetChildElements( "producer" );
			if( list != null && list.Count > 0 )
			{
				m_Producers = new CProducerDescription[ list.Count ];
				m_ProducersByType = new Dictionary<int, CProducerDescription>();
				
				CProducerDescription description;
				int i = 0;
				foreach( Dralavia.Xml.XmlNode producerNode in list )
				{
					description = new CProducerDescription( producerNode );
					// On a duplicate type id the assert fires; if execution continues, the later
					// producer replaces the earlier one in the dictionary, while both remain in
					// the array.
					CDralaviaDebug.Assert( !m_ProducersByType.ContainsKey( description.m_TypeId ), "EntityDescription already contains a producer with typeId " + description.m_TypeId );
					m_ProducersByType[ description.m_TypeId ] = description;
					
					m_Producers[ i ] = description; i++;
				}
			}
		}
		catch( Exception ex )
		{
			// Every parse failure, including the config exception above, surfaces here with the
			// inner message and the node's XML.
			throw new FormatException( "XML Error parsing EntityDescription: " + ex.Message + "\nThe broken XML is: " + _Node.ToXmlString() );
		}
	}
}
