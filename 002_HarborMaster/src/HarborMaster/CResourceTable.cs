/*
 * Defines a table of possible resource rewards, where each row has a type, an amount range, a
 * chance and an optional sub-type. Tables load from "item" child elements of an XML node and write
 * back to XML or a JSON array. GenerateResourceItems rolls each row once and produces concrete
 * CResourceItemData entries. Clone and FilteredByBlacklist build new tables from cloned rows, so
 * changing the result never touches the source.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using Dralavia.Utils;
using SimpleJSON;

namespace HarborMaster {
public class CResourceTable
{
	/// <summary>
	/// One reward entry. amountRange bounds the rolled amount, and chance is the probability from 0
	/// to 1 that the row yields anything.
	/// </summary>
	public class CTableRow
	{
		public float displayValue;
		public CRTypes.EResourceType type = CRTypes.EResourceType.NONE;
		public int subResourceType = -1;
		public IntRange amountRange = IntRange.ONE;
		public float chance = 1.0f;
		
		//-------------------------------------------------------------------------
		public CTableRow( XmlNode _Node )
		{
			FromXmlNode(_Node);
		}
		
		//-------------------------------------------------------------------------
		public CTableRow( CRTypes.EResourceType _type, int _amount )
		{
			type = _type;
			amountRange = new IntRange( _amount, _amount );
		}

		//-------------------------------------------------------------------------
		public CTableRow( CRTypes.EResourceType _type, IntRange _amountRange )
		{
			type = _type;
			amountRange = _amountRange;
		}

		//-------------------------------------------------------------------------
		public int amount
		{
			// Reading amount gives only the lower bound, so a range of 2 to 5 reads as 2. Writing
			// it collapses the range to that one value.
			get { return amountRange.min; }
            set { amountRange = new IntRange(value, value); }
        }

		//-------------------------------------------------------------------------
		public CTableRow Clone()
		{
			// The range is passed straight to the new row. chance and subResourceType are copied
			// afterwards because that constructor does not set them.
			var cloned = new CTableRow( type, amountRange);
			cloned.subResourceType = this.subResourceType;
			cloned.chance = chance;
			return cloned;
		}

		//-------------------------------------------------------------------------
		void FromXmlNode(XmlNode _Node)
		{
			XmlElement elem = _Node as XmlElement;

			type = CRTypes.ParseResourceType(elem.GetAttributeSafe("id"));
			amountRange = IntRange.Parse(elem.GetAttributeSafe("amount"));
			// Without a "chance" attribute the row keeps 1.0, so it is always rolled in.
			if (elem.HasAttribute("chance"))
				XmlHelper.ParseFloat(_Node, "chance", out chance);
			if (elem.HasAttribute("display"))
				XmlHelper.ParseFloat( _Node, "display", out displayValue );

			// A sub-type is read only for COLLECTABLE rows, and other types keep -1.
			if (type == CRTypes.EResourceType.COLLECTABLE)
				XmlHelper.ParseInt( elem, "subResourceType", out subResourceType);
		}
		
		//-------------------------------------------------------------------------
		public void ToXmlNode( XmlNode node )
		{
			XmlAttribute	attrib;
			
			attrib = new XmlAttribute( node );
			attrib.Name = "id";
			attrib.InnerText = type.ToString();
			node.AddAttribute( attrib );
			
			attrib = new XmlAttribute( node );
			attrib.Name = "amount";
			attrib.InnerText = amountRange.ToParseableString();
			node.AddAttribute( attrib );
			
			attrib = new XmlAttribute( node );
			attrib.Name = "chance";
			attrib.InnerText = chance.ToString();
			node.AddAttribute( attrib );
			
			// Matches FromXmlNode, so the sub-type is written only for COLLECTABLE rows.
			if (type == CRTypes.EResourceType.COLLECTABLE)
			{
				attrib = new XmlAttribute( node );
				attrib.Name = "subResourceType";
				attrib.InnerText = subResourceType.ToString();
				node.AddAttribute( attrib );
			}
		}
		
		//-------------------------------------------------------------------------
		public JSONNode ToJSON()
		{
			JSONNode node = new JSONClass();
			
			node["id"] = type.ToString();
			node["amount"] = amountRange.ToParseableString();
			// Chance and the sub-type are stored as strings, in the same form as the XML
			// attributes.
			node["chance"] = chance.ToString();
			if (type == CRTypes.EResourceType.COLLECTABLE)
				node["subResourceType"] = subResourceType.ToString();

			return node;
			 
		}
	}

	/// <summary>
	/// Rows stay in insertion order, which for a loaded table is the order of the XML items.
	/// </summary>
	private List<CTableRow>	mRows = new List<CTableRow>();

	//-------------------------------------------------------------------------
	public CResourceTable()
	{
	}
	
	//-------------------------------------------------------------------------
	public CResourceTable( XmlNode _Node )
	{
		CreateFromNode( _Node );
	}
	
	//-------------------------------------------------------------------------
	void CreateFromNode( XmlNode _Node )
	{
		XmlElement			itemElem = _Node as XmlElement;
		// Only child elements named "item" become rows, and all other children are ignored.
		XmlNodeList			itemList = itemElem.GetChildElements("item");
		
		for( int i=0; i < itemList.Count; ++i )
		{
			AddRow( new CTableRow( itemList[i] ) );
		}
	}
	
	//-------------------------------------------------------------------------
	public void ToXmlNode( XmlNode parent )
	{
		foreach( CTableRow row in mRows )
		{
			XmlElement	rowNode = new XmlElement( parent );
			rowNode.Name = "item";
			row.ToXmlNode(rowNode);
			parent.AddChild( rowNode );
		}
	}
	
	//-------------------------------------------------------------------------
	public JSONNode ToJSON()
	{
		JSONNode node = new JSONArray();
		
		foreach (CTableRow row in mRows)
		{
			JSONNode rowNode = row.ToJSON();
			node.Add( rowNode );
		}
		
		return node;
	}
	
	//-------------------------------------------------------------------------
	public CResourceTable FilteredByBlacklist( CRTypes.EResourceType[] _blackList )
	{
		// Builds a new table that holds clones of every row whose type is not in the list, in the
		// same order. For example, rows of types A, B, A filtered by [A] leave a single B row.
		CResourceTable clone = new CResourceTable();
		for( int rowIdx = 0; rowIdx < GetNumRows(); ++rowIdx )
		{
			CTableRow row = GetRow( rowIdx );
			bool foundBlack = false;
			for( int blackListIdx = 0; blackListIdx < _blackList.Length; ++blackListIdx )
			{
				if( row.type == _blackList[blackListIdx] )
				{
					foundBlack = true;
					break;
				}
			}
			if( foundBlack == false )
				clone.AddRow( row.Clone() );
		}
		
		return clone;
	}
	
	//-------------------------------------------------------------------------
	public bool HasRows()
	{
		return GetNumRows() > 0;
	}
	
	//-------------------------------------------------------------------------
	public void AddRow( CTableRow _row )
	{
		mRows.Add( _row );
	}
	
	//-------------------------------------------------------------------------
	public void RemoveRow( CTableRow row )
	{
		// Removes the first row that equals this one. Rows do not override equality, so this is
		// the same instance. An absent row is ignored.
		mRows.Remove( row );
	}

	//-------------------------------------------------------------------------
	public void RemoveRows( System.Collections.Generic.ICollection<CTableRow> rows )
	{
		foreach( var row in rows )
			RemoveRow( row );
	}

	//-------------------------------------------------------------------------
	public int GetNumRows()
	{
		return mRows.Count;
	}
	
	//-------------------------------------------------------------------------
	public CTableRow GetRow( int aIdx)
	{
		// The index must be between 0 and GetNumRows() - 1, otherwise the list access throws.
		return mRows[aIdx];
	}
	
	//-------------------------------------------------------------------------
	public CTableRow GetRowByType( CRTypes.EResourceType _type )
	{
		// Returns the first row of the given type, or null if no row has it.
		for( int i = 0; i < mRows.Count; ++i )
		{
			var row = mRows[i];
			if( row.type == _type)
				return row;
		}
		
		return null;
	}

	//-------------------------------------------------------------------------
	public List<CResourceItemData> GenerateResourceItems()
	{
		List<CResourceItemData> reward = new List<CResourceItemData>();

		for( int rewardIndex = 0; rewardIndex < mRows.Count; ++rewardIndex )
		{
			CTableRow rewardItem = mRows[rewardIndex];
			// Each row is rolled on its own. Random.value lies in [0, 1], so a chance of 0.25
			// keeps the row about a quarter of the time, and 1.0 always keeps it.
			if( rewardItem.chance < UnityEngine.Random.value ) 
				continue;

			int amount = rewardItem.amountRange.GetRandomValue();
			// A row that rolls an amount of 0 adds no entry to the result.
			if( amount == 0 )
				continue;

			var resourceItemData = new CResourceItemData();
			resourceItemData.type = rewardItem.type;
			resourceItemData.amount = amount;

			// The sub-type is copied only when set, so the item keeps its default of -1 otherwise.
			if( rewardItem.subResourceType != -1 )
				resourceItemData.subResourceType = rewardItem.subResourceType;

			reward.Add( resourceItemData );
		}
						
		return reward;
	}
	
	//-------------------------------------------------------------------------
	public CResourceTable Clone()
	{
		// Each row is cloned, so edits to the copy's rows do not reach this table.
		CResourceTable clone = new CResourceTable();
		for( int rowIdx = 0; rowIdx < GetNumRows(); ++rowIdx ) 
			clone.AddRow( GetRow( rowIdx ).Clone() );
		
		return clone;
	}
}
}
