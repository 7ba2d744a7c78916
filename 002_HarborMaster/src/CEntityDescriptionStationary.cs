/*
 * Stationary entity type description: the base XML fields plus an optional purpose icon, an
 * optional harbor values child, and an array of stage descriptions indexed by stage number. Some
 * stage accessors index the array directly and throw on an out-of-range stage. Others check bounds
 * and return a sentinel instead, such as int.MaxValue, null or NotAvailable. BuyStage runs the
 * construction check and consumes the stage's resources only when that check succeeds.
 */
using System.Xml;
using UnityEngine;
using Dralavia.Xml;


public class CEntityDescriptionStationary : CEntityDescription
{
	public CEntityStageDescription[] m_Stages;
	public CHarborValuesDescription m_HarborValuesDesc = null;
	public string purposeIcon;
	
	public CEntityDescriptionStationary( Dralavia.Xml.XmlNode _node )
	{
		FromXmlNode( _node );
	}
	
	public override void FromXmlNode( Dralavia.Xml.XmlNode _Node )
	{
		base.FromXmlNode( _Node );
		Dralavia.Xml.XmlNode node;
		Dralavia.Xml.XmlAttributeCollection xmlAttributes = _Node.Attributes;
		
		node = xmlAttributes.GetNamedItem( "purposeIcon" );
		if( node != null )
		{
			purposeIcon = node.InnerText;
		}

        Dralavia.Xml.XmlNode harborvaluesNode = _Node.ChildNodes.GetNamedItem("harborvalues");
		if( harborvaluesNode != null )
		{
			m_HarborValuesDesc = new CHarborValuesDescription( harborvaluesNode );
		}

	   Dralavia.Xml.XmlNodeList list = ( _Node as Dralavia.Xml.XmlElement ).GetChildElements( "stage" );
	   // Stages are stored in document order, so array index i is stage i.
	   m_Stages = new CEntityStageDescription[ list.Count ];

		int i = 0;
		foreach( Dralavia.Xml.XmlNode node2 in list )
		{
			m_Stages[ i ] = new CEntityStageDescription( node2 );
			i++;
		}
	}
	
	public bool IsUpgradable( int _Stage )
	{
		// Stage 0 is never upgradable, only stages 1 through Length-1; for example, with three
		// stages, only stages 1 and 2 qualify.
		if( _Stage > 0 )
		if( _Stage < m_Stages.Length )
		{
			return( true );
		}
		return( false );
	}
	
	public float GetStageEfficiency( int _Stage )
	{
		return( m_Stages[ _Stage ].efficiency );
	}

	public SRTimeSpan GetStageTime( int _Stage )
	{
		// There is no bounds check here, so callers must pass an existing stage index.
		CConstructionDescription tmpConstructionDesc = m_Stages[ _Stage ].constructionDesc;
		return( new SRTimeSpan( tmpConstructionDesc.durationSeconds ) );
	}
	
	public HarborMaster.CResourceTable GetStageReward( int _Stage )
	{
		CConstructionDescription tmpConstructionDesc = m_Stages[ _Stage ].constructionDesc;
		return( tmpConstructionDesc.resourceReward );
	}

	public string GetStageRewardQuestId( int _Stage )
	{
		CConstructionDescription tmpConstructionDesc = m_Stages[ _Stage ].constructionDesc;
		return( tmpConstructionDesc.rewardQuestId );
	}

	public HarborMaster.CResourceTable GetStageResourceCosts( int _Stage )
	{
		CConstructionDescription tmpConstructionDesc = m_Stages[ _Stage ].constructionDesc;
		return( tmpConstructionDesc.resourceCosts );
	}
	
	public int GetRequiredLevel( int _Stage )
	{
		if( m_Stages.Length > _Stage && _Stage >= 0 )
		{
			CConstructionDescription tmpConstructionDesc = m_Stages[ _Stage ].constructionDesc;
			return( tmpConstructionDesc.requiredLevel );
		}
		// Returning int.MaxValue makes any level comparison against it fail for stages that don't
		// exist.
		return( int.MaxValue );
	}
	
	public int GetRequiredFriendshipLevel( int _Stage )
	{
		if( m_Stages.Length > _Stage && _Stage >= 0 )
		{
			CConstructionDescription tmpConstructionDesc = m_Stages[ _Stage ].constructionDesc;
			return( tmpConstructionDesc.requiredFriendshipLevel );
		}
		return( int.MaxValue );
	}

	public CanConstructResultInfo CanConstructStage( int _Stage )
	{
		if( m_Stages.Length > _Stage && _Stage >= 0 )
		{
			CConstructionDescription constructionDesc = m_Stages[_Stage].constructionDesc;
			return constructionDesc.CanConstruct();
		}
		// An out-of-range stage reports NotAvailable instead of throwing.
		return new CanConstructResultInfo( CanConstructResult.NotAvailable );
	}

	public CanConstructResultInfo BuyStage( int _Stage )
	{
		// Unlike CanConstructStage, there is no bounds check here; CEntityBuilding.TryBeginUpgrade
		// calls IsUpgradable before it calls this.
		CConstructionDescription constructionDesc = m_Stages[_Stage].constructionDesc;
		CanConstructResultInfo canConstruct = constructionDesc.CanConstruct();
		if( canConstruct.result == CanConstructResult.Success )
		{
			// Resources are taken only after a successful check, and the KPI record tags the spend
			// as building construction for this description's id.
			constructionDesc.ConsumeResources( new HarborMaster.KPI.CResourceKPI( HarborMaster.KPI.EKPIReason.REASON_BUILDING_CONSTRUCTION, -1, GetId() ) );
		}
		
		return canConstruct;
	}
	
	public CEntityStageDescription GetStageDescription( int _Stage )
	{
		if( m_Stages != null )
		if( m_Stages.Length > _Stage )
		if( _Stage >= 0 )
		{
			return( m_Stages[ _Stage ] );
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first stage whose required level matches exactly, or null when no stage matches.
	/// </summary>
	public CEntityStageDescription GetStageDescriptionForLevel( int _Level )
	{
		if( m_Stages != null )
		for( int i = 0; i < m_Stages.Length; i++ )
		{
			if( m_Stages[ i ].constructionDesc.requiredLevel == _Level )
			{
				return( m_Stages[ i ] );
			}
		}
		return null;
	}
	
	public CHarborValuesDescription GetHarborValuesDescription()
	{
		return( m_HarborValuesDesc );
	}
}
