/*
 * Carries a ship transfer message between two portals as JSON. It holds the sender and receiver,
 * the message type, the ship's identity and state, and the travel start time and duration.
 * FromJSON applies only the keys it finds. ToJSONDiff always emits the whole message.
 */
namespace HarborMaster
{
	using SimpleJSON;

	public partial class CSerializedShipTransferMessage : ISerializable
	{
		public enum EMessageType
		{
			NONE = -1,
			SENDING = 0,
			RETURNING
		}

		public enum ETransferShipState
		{
			NONE = -1,
			CLEARED = 0,
			REJECTED
		}

		public string senderPortalId;
		public string receiverPortalId;
		public EMessageType type;

		public ETransferShipState shipState;
		public string shipOwnerPortalId;
		public int shipUID;
		public int shipDescId;
		public SRDateTime startTime;
		public SRTimeSpan travelDuration;
		public int uniqueId { get { return m_uniqueId; } }
		private int m_uniqueId = -1;
		private static int s_uniqueIdCounter = -1;

		public bool destroyed
		{
			get { return false; }
		}

		/// <summary>
		/// Each key is applied only when present and _bComplete is not consulted, so any field
		/// whose key is missing keeps its previous value.
		/// </summary>
		public void FromJSON(JSONNode _node, bool _bComplete)
		{
			if (_node["sp"] != null)
				senderPortalId = _node["sp"].Value;

			if (_node["rp"] != null)
				receiverPortalId = _node["rp"].Value;

			if (_node["t"] != null)
				type = (EMessageType)_node["t"].AsInt;

			if (_node["op"] != null)
				shipOwnerPortalId = _node["op"].Value;

			if (_node["su"] != null)
				shipUID = _node["su"].AsInt;

			if (_node["s"] != null)
				shipState = (ETransferShipState)_node["s"].AsInt;

			if (_node["si"] != null)
				shipDescId = _node["si"].AsInt;

			// Times are stored as whole seconds: "ts" holds the SRDateTime seconds and "td" holds
			// the span's total seconds.
			if (_node["ts"] != null)
				startTime = new SRDateTime(_node["ts"].AsInt);

			if (_node["td"] != null)
				travelDuration = new SRTimeSpan(_node["td"].AsInt);
		}

		public JSONNode ToJSON()
		{
			return ToJSONDiff(null);
		}

		/// <summary>
		/// _other is ignored, so the output is always the full message. The first five keys are
		/// written unconditionally, while state, description id and times are skipped when they are
		/// NONE, -1 or Invalid.
		/// </summary>
		public JSONNode ToJSONDiff(ISerializable _other)
		{
			var result = new JSONClass();
			
			result["sp"] = senderPortalId;
			result["rp"] = receiverPortalId;
			result["t"].AsInt = (int)type;
			result["op"] = shipOwnerPortalId;
			result["su"].AsInt = shipUID;
			if (shipState != ETransferShipState.NONE)
				result["s"].AsInt = (int)shipState;
			if (shipDescId != -1)
				result["si"].AsInt = shipDescId;
			if (startTime != SRDateTime.Invalid)
				result["ts"].AsInt = startTime.Seconds;
			if (travelDuration != SRTimeSpan.Invalid)
				result["td"].AsInt = travelDuration.SecondsTotal;
			return result;
		}

		public ISerializable Clone()
		{
			// Round-trips through ToJSON to build an independent copy.
			var clone = new CSerializedShipTransferMessage(ToJSON());
			return clone;
		}
	}
}
