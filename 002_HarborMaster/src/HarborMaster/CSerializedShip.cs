/*
 * Converts a ship's saved state to and from compact JSON with short keys, on top of the shared
 * entity fields handled by CSerializedEntity. FromJSON runs the base parse first and then reads
 * the ship fields. Four core fields are read on every complete load. The rest are read only when
 * their key is present. ToJSONDiff writes only the fields that differ from a baseline, and Clone
 * round-trips the object through that JSON form.
 */
using System;
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedShip : CSerializedEntity
	{
		public CEntityShip.EState state = CEntityShip.EState.NONE;
		public int destinationUID = -1;
		public int numTravelsDone = -1;
		public int lastTravelStartTime = -1;
		public CRTypes.EWorldLocation cargo = CRTypes.EWorldLocation.NONE;
		/// <summary>
		/// The -1 and "-1" defaults match what ToJSONDiff leaves out when it has no baseline, so a
		/// fresh instance read back from that output ends up with the same values.
		/// </summary>
		public String ownerPortalId = "-1";
		public String receiverPortalId = "-1";
		public int transferedLocalUID = -1;
		public int questId = -1;

		public CSerializedShip()
		{
		}

		public CSerializedShip(JSONNode _node)
		{
			FromJSON(_node, true);
		}

		public override void FromJSON(JSONNode _node, bool _bComplete)
		{
			try
			{
				base.FromJSON(_node, _bComplete);

				// When _bComplete is set, the four core keys s, d, t and c are read even if
				// absent. In a partial update, only the keys that are present change a field.
				if (_node["s"] != null || _bComplete)
					state = (CEntityShip.EState) _node.GetProp("s").AsInt;

				if (_node["d"] != null || _bComplete)
					destinationUID = _node.GetProp("d").AsInt;
				if (_node["t"] != null || _bComplete)
					numTravelsDone = _node.GetProp("t").AsInt;
				if (_node["c"] != null || _bComplete)
					cargo = (CRTypes.EWorldLocation) _node.GetProp("c").AsInt;
				// These optional keys are read only when present, even in complete mode, so an
				// absent key keeps the field's current value.
				if (_node["op"] != null)
					ownerPortalId = _node["op"].Value;
				if (_node["rp"] != null)
					receiverPortalId = _node["rp"].Value;
				if (_node["lt"] != null)
					lastTravelStartTime = _node["lt"].AsInt;
				if (_node["tu"] != null)
					transferedLocalUID = _node.GetProp("tu").AsInt;
				if (_node["q"] != null)
					questId = _node.GetProp("q").AsInt;
			}
			catch (JSONException e)
			{
				throw new JSONException("Error parsing JSON ShipData: " + e.Message + " JSON:" + _node.ToString());
			}
		}

		public override JSONNode ToJSONDiff(ISerializable _other)
		{
			var rDiff = base.ToJSONDiff(_other);
			if (!destroyed)
			{
				var other = _other as CSerializedShip;
				// With no baseline (other is null, or _other is not a ship), every core field is
				// written.
				if (other == null || state != other.state)
					rDiff["s"].AsInt = (int) state;
				if (other == null || destinationUID != other.destinationUID)
					rDiff["d"].AsInt = destinationUID;
				if (other == null || numTravelsDone != other.numTravelsDone)
					rDiff["t"].AsInt = numTravelsDone;
				if (other == null || cargo != other.cargo)
					rDiff["c"].AsInt = (int) cargo;
				// With no baseline, optional fields are written only when they differ from their
				// default. For example, questId 7 yields "q":7, while questId -1 writes no "q".
				if ((other != null && ownerPortalId != other.ownerPortalId) ||
				    (other == null && ownerPortalId != "-1"))
					rDiff["op"] = ownerPortalId;
				if ((other != null && receiverPortalId != other.receiverPortalId) ||
				    (other == null && receiverPortalId != "-1"))
					rDiff["rp"] = receiverPortalId;
				if ((other != null && transferedLocalUID != other.transferedLocalUID) ||
				    (other == null && transferedLocalUID != -1))
					rDiff["tu"].AsInt = transferedLocalUID;
				if ((other != null && questId != other.questId) ||
				    (other == null && questId != -1))
					rDiff["q"].AsInt = questId;
				if ((other != null && lastTravelStartTime != other.lastTravelStartTime) ||
				    (other == null && lastTravelStartTime != -1)
				)
					rDiff["lt"].AsInt = lastTravelStartTime;
			}

			return rDiff;
		}

		public override ISerializable Clone()
		{
			// Goes through ToJSON and the complete-mode constructor, so the copy shares no state
			// with this instance.
			var clone = new CSerializedShip(ToJSON());
			return clone;
		}
	}
}
