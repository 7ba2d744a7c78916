namespace HarborMaster
{
	using SimpleJSON;

	public partial class CSerializedShipTransferMessage
	{
		/// <summary>
		/// A new message: each gets the next local id, and the optional fields start at the
		/// sentinels that ToJSONDiff leaves out.
		/// </summary>
		public CSerializedShipTransferMessage()
		{
			m_uniqueId = ++s_uniqueIdCounter;
			shipState = ETransferShipState.NONE;
			shipDescId = -1;
			startTime = SRDateTime.Invalid;
			travelDuration = SRTimeSpan.Invalid;
		}

		public CSerializedShipTransferMessage(JSONNode _node) : this()
		{
			FromJSON(_node, true);
		}
	}
}
