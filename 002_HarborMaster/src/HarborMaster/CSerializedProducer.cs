/*
 * Holds one producer's state (owner, type, state enum, start time, duration and two float slots)
 * keyed by its uid. FromJSON either loads a full record or, with _bComplete false, applies a
 * server diff that names the uid plus the changed keys. ToJSONDiff produces such a diff against an
 * older copy. A destroyed producer is reduced to its uid with a state of -1.
 */
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedProducer : ISerializable
	{
		public int uid = -1;
		public int ownerUid = -1;
		public int typeId = -1;

		public CRProducerBase.EState state = CRProducerBase.EState.NONE;
		public int beginTime = -1;
		public int duration = -1;

		public float userdata1;
		public float userdata2;

		private bool m_bDestroyed = false;

		public int uniqueId { get { return uid; } }
		public bool destroyed { get { return m_bDestroyed; } set { m_bDestroyed = value; } }

		public CSerializedProducer()
		{ }

		// for loading actions
		public CSerializedProducer( JSONNode _node )
		{
			FromJSON( _node, true );
		}
		
		#region ISerializable

		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			try
			{
				// uid has to be always present in diff sent from server
				uid = _node.GetProp("u").AsInt;
				if( _bComplete || _node["o"] != null ) ownerUid = _node.GetProp("o").AsInt;

				if( _node["s"] != null  || _bComplete )
				{
					state = (CRProducerBase.EState)_node.GetProp("s").AsInt;
					// A state of NONE on load marks the producer destroyed. The flag is never
					// cleared here, so later loads into the same instance keep it set.
					if( state == CRProducerBase.EState.NONE ) destroyed = true;
				}

				if( _node["t"] != null || _bComplete ) typeId = _node.GetProp("t").AsInt;
				if( _node["b"] != null || _bComplete ) beginTime = _node.GetProp("b").AsInt;
				if( _node["d"] != null || _bComplete ) duration = _node.GetProp("d").AsInt;

				if( _node["u1"] != null || _bComplete ) userdata1 = _node.GetProp("u1").AsFloat;
				if( _node["u2"] != null || _bComplete ) userdata2 = _node.GetProp("u2").AsFloat;
			}
			catch( JSONException e )
			{
				throw new JSONException( "Error parsing JSON ProducerData: " + e.Message + " JSON:" + _node.ToString() );
			};
		}
		
		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}
		
		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONNode node = new JSONClass();
			CSerializedProducer other = _other as CSerializedProducer;

			// Always written so the receiver can match the diff to its producer, even when nothing
			// else changed.
			node["u"].AsInt = uid;

			if( destroyed ) node["s"].AsInt = -1;
			else
			{
				if( other == null || typeId != other.typeId ) node["t"].AsInt = typeId;
				if( other == null || state != other.state ) node["s"].AsInt = (int)state;

				if( other == null || ownerUid != other.ownerUid ) node["o"].AsInt = ownerUid;
				if( other == null || beginTime != other.beginTime ) node["b"].AsInt = beginTime;
				if( other == null || duration != other.duration ) node["d"].AsInt = duration;

				// Compared exactly, so any float change, however small, is sent.
				if( other == null || userdata1 != other.userdata1 ) node["u1"].AsFloat = userdata1;
				if( other == null || userdata2 != other.userdata2 ) node["u2"].AsFloat = userdata2;
			}
			
			return node;
		}
		
		public ISerializable Clone()
		{
			return new CSerializedProducer( ToJSON() );
		}
		
		#endregion
	}
}
