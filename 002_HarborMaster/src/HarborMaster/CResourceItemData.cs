/*
 * Describes one granted resource: its type, amount and an optional sub-type. It converts to and
 * from a short JSON form with keys "t", "s" and "a", and can scale the amount or make a copy of
 * itself.
 */
using SimpleJSON;
using UnityEngine;

namespace HarborMaster {
public class CResourceItemData
{
	public CRTypes.EResourceType type = CRTypes.EResourceType.NONE;
	public int amount = 1;
	/// <summary>
	/// -1 means no sub-type. In that case ToJSON leaves out the "s" key.
	/// </summary>
	public int subResourceType = -1;
	
	//-------------------------------------------------------------------------
	public CResourceItemData()
	{
	}
	
	//-------------------------------------------------------------------------
	public CResourceItemData( CRTypes.EResourceType _type, int _amount  )
	{
		type = _type;
		amount = _amount;
	}
	
	//-------------------------------------------------------------------------
	public CResourceItemData( JSONNode _node )
	{
		FromJSON( _node );
	}
	
	//-------------------------------------------------------------------------
	public void multiplyAmount( float _factor )
	{
		// The scaled value is rounded to the nearest int. For example, amount 3 with factor 1.4
		// gives 4.2, which becomes 4.
		amount = Mathf.RoundToInt( amount * _factor );
	}

	//-------------------------------------------------------------------------
	public JSONNode ToJSON()
	{
		JSONNode node = new JSONClass();
		node["t"].AsInt = (int)type;
		if( subResourceType != -1 )
			node["s"].AsInt = subResourceType;
		node["a"].AsInt = amount;
		return node;
	}

	//-------------------------------------------------------------------------
	public void FromJSON( JSONNode _node )
	{
		type = (CRTypes.EResourceType)_node["t"].AsInt;
		// "s" is written only when a sub-type is set, so without it subResourceType keeps its
		// current value, which is -1 on a new object.
		if( _node["s"] != null )
			subResourceType = _node["s"].AsInt;
		amount = _node["a"].AsInt;
	}
	
	//-------------------------------------------------------------------------
	public CResourceItemData Clone()
	{
		var cloned = new CResourceItemData();
		cloned.type = type;
		cloned.amount = amount;
		cloned.subResourceType = subResourceType;
		return cloned;
	}
}
}
