/*
 * Stores an item id and its count as a two-key JSON object. The item id doubles as uniqueId, and a
 * count of zero marks the entry destroyed. Both keys are read on every load, diffing is ignored,
 * and the whole entry is always written.
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedInventoryEntry : ISerializable
	{
		public int itemId;
		public int count;

		public int uniqueId { get { return itemId; } }
		public bool destroyed { get { return count == 0; } }

		public CSerializedInventoryEntry()
		{ }

		public CSerializedInventoryEntry( JSONNode _node )
		{
			FromJSON( _node, true );
		}
		
		#region ISerializable

		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			try
			{
				itemId = _node.GetProp("i").AsInt;
				count = _node.GetProp("c").AsInt;
			}
			catch( JSONException e )
			{
				throw new JSONException( "Error parsing JSON InventoryEntry: " + e.Message + " JSON:" + _node.ToString() );
			};
		}
		
		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}
		
		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONNode node = new JSONClass();
			
			node["i"].AsInt = itemId;
			node["c"].AsInt = count;
			
			return node;
		}
		
		public ISerializable Clone()
		{
			return new CSerializedInventoryEntry( ToJSON() );
		}
		
		#endregion	
		

	}
}
