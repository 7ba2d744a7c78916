/*
 * Holds the three mute flags for music, sound and ambient audio, and reads or writes them as a
 * JSON object. The uniqueId is constant at 0.
 */
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedPreferences : ISerializable
	{
		public bool musicMuted;
		public bool soundMuted;
		public bool ambientMuted;

		public int uniqueId { get { return 0; } }
		public bool destroyed { get { return false; } }
		
		public CSerializedPreferences()
		{ }

		public CSerializedPreferences( JSONNode _node )
		{
			FromJSON( _node, true );
		}

		#region ISerializable
		
		public void FromJSON( JSONNode _node, bool _bComplete )
		{
			try
			{
				// Each flag is read only when its key is present, even on a complete load. A
				// missing key therefore leaves the previous value in place, which is false on a
				// fresh object.
				if( _node["m"] != null ) musicMuted	= _node.GetProp("m").AsBool;
				if( _node["s"] != null ) soundMuted	= _node.GetProp("s").AsBool;
				if( _node["a"] != null ) ambientMuted= _node.GetProp("a").AsBool;
			}
			catch( JSONException e )
			{
				throw new JSONException( "Error parsing JSON PreferencesData: " + e.Message + " JSON:" + _node.ToString() );
			};
		}
		
		public JSONNode ToJSON()
		{
			return ToJSONDiff( null );
		}
		
		public JSONNode ToJSONDiff( ISerializable _other )
		{
			JSONNode node = new JSONClass();
			CSerializedPreferences other = _other as CSerializedPreferences;

			// Only flags that differ from _other are written, and with no comparable _other all
			// three are written.
			if( other == null || musicMuted != other.musicMuted ) node["m"].AsBool = musicMuted;
			if( other == null || soundMuted != other.soundMuted ) node["s"].AsBool = soundMuted;
			if( other == null || ambientMuted != other.ambientMuted ) node["a"].AsBool = ambientMuted;

			return node;
		}

		public ISerializable Clone()
		{
			return new CSerializedPreferences( ToJSON() );
		}
		
		#endregion
	}
}
