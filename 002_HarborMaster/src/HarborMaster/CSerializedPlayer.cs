/*
 * Holds the player's currencies, resources, experience and levels, and exchanges them with JSON
 * both as full snapshots and as diffs. ToJSONDiff writes only the fields that differ from a
 * previous snapshot. FromJSON with _bComplete false applies such a diff by touching only the keys
 * it finds. Its uniqueId is fixed at 0, so every instance reports the same id.
 */
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedPlayer : ISerializable
	{
		public int vc, rc;
		
		public int energy;
		public int wood;
		public int coal;
		public int oil;
		public int ore;

		public int xp;
		public int fp;

		public int level;
		public int friendLevel;


		public int uniqueId { get { return 0; } }
		public bool destroyed { get { return false; } }

		public CSerializedPlayer()
		{ }

		public CSerializedPlayer( JSONNode _node )
		{
			FromJSON( _node, true );
		}

		#region ISerializable
		
		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			try
			{
				// On a complete load these fields are read whether or not the key exists. On a
				// partial load, only keys that are present overwrite the current value.
				if( _node["vc"] != null || _bComplete ) vc = _node.GetProp("vc").AsInt;
				if( _node["rc"] != null || _bComplete ) rc = _node.GetProp("rc").AsInt;

				if( _node["en"] != null || _bComplete ) energy	= _node.GetProp("en").AsInt;
				if( _node["wd"] != null || _bComplete ) wood	= _node.GetProp("wd").AsInt;
				if( _node["co"] != null || _bComplete ) coal	= _node.GetProp("co").AsInt;
				if( _node["oi"] != null || _bComplete ) oil		= _node.GetProp("oi").AsInt;
				if( _node["or"] != null || _bComplete ) ore		= _node.GetProp("or").AsInt;

				if( _node["xp"] != null || _bComplete ) xp		= _node.GetProp("xp").AsInt;
				// fp, l and fl are only read when present, even on a complete load.
				if( _node["fp"] != null )							fp = _node.GetProp("fp").AsInt;

				if( _node["l"] != null )							level = _node.GetProp("l").AsInt;
				if( _node["fl"] != null )							friendLevel = _node.GetProp("fl").AsInt;
			}
			catch( JSONException e )
			{
				throw new JSONException( "Error parsing JSON PlayerData: " + e.Message + " JSON:" + _node.ToString() );
			};
		}
		
		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}
		
		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONNode node = new JSONClass();
			// A null or non-player _other makes every comparison pass, so the full record is
			// written. Example: with other.wood 3 and wood 5, and everything else equal, the
			// result is just {"wd":5}.
			CSerializedPlayer other = _other as CSerializedPlayer;
			
			if( other == null || vc != other.vc ) node["vc"].AsInt = vc;
			if( other == null || rc != other.rc ) node["rc"].AsInt = rc;
			
			if( other == null || energy != other.energy ) node["en"].AsInt = energy;
			if( other == null || wood != other.wood ) node["wd"].AsInt = wood;
			if( other == null || coal != other.coal ) node["co"].AsInt = coal;
			if( other == null || oil != other.oil ) node["oi"].AsInt = oil;
			if( other == null || ore != other.ore ) node["or"].AsInt = ore;

			if( other == null || xp != other.xp ) node["xp"].AsInt = xp;
			if( other == null || fp != other.fp ) node["fp"].AsInt = fp;

			if( other == null || level != other.level ) node["l"].AsInt = level;
			if( other == null || friendLevel != other.friendLevel ) node["fl"].AsInt = friendLevel;

			return node;
		}
		
		public ISerializable Clone()
		{
			return new CSerializedPlayer( ToJSON() );
		}
		
		#endregion
	}
}
