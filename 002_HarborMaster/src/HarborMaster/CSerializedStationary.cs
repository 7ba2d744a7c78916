/*
 * Serializes a stationary entity's flip flag and stage on top of the base entity fields. It
 * follows the same pattern as the other entity types: a complete or partial parse, then a diff
 * against a baseline.
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CSerializedStationary : CSerializedEntity
	{
		public bool flipped = false;
		public int stage = -1;

		public CSerializedStationary()
		{
		}

		public CSerializedStationary(JSONNode _node)
		{
			FromJSON(_node, true);
		}

		public override void FromJSON(JSONNode _node, bool _bComplete)
		{
			try
			{
				base.FromJSON(_node, _bComplete);

				// In complete mode both keys are read even if missing. Otherwise only the keys
				// that are present update the fields.
				if (_node["f"] != null || _bComplete)
					flipped = _node.GetProp("f").AsBool;
				if (_node["s"] != null || _bComplete)
					stage = _node.GetProp("s").AsInt;
			}
			catch (JSONException e)
			{
				throw new JSONException("Error parsing JSON StationaryData: " + e.Message + " JSON:" + _node.ToString());
			}
		}

		public override JSONNode ToJSONDiff(ISerializable _other)
		{
			JSONNode rDiff = base.ToJSONDiff(_other);
			// Destroyed entities add nothing beyond the base diff.
			if (!destroyed)
			{
				CSerializedStationary other = _other as CSerializedStationary;
				if (other == null || flipped != other.flipped)
					rDiff["f"].AsBool = flipped;
				if (other == null || stage != other.stage)
					rDiff["s"].AsInt = stage;
			}
			return rDiff;
		}

		public override ISerializable Clone()
		{
			// Copies the object by serializing it and parsing the result into a new instance.
			CSerializedStationary clone = new CSerializedStationary(ToJSON());
			return clone;
		}
	}
}
