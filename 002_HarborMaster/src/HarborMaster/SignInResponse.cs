/*
 * Parses the server's sign-in reply into CSignInData: timing settings, last activity timestamps,
 * daily bonus state, the saved game, the visits summary and email verification details.
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CSignInData
	{
		public int keepAliveInterval = 0;
		public int syncInterval = 0;
		public int serverTime = 0;
		public int timeLastRequest = -1;
		public int timeLastLogin = -1;
		public int timeLastUpdate = -1;
		public int timeLastDailyLoginBonusClaimed = -1;
		public int dailyLoginBonusLevel = -1;
		public CSerializedGame game = new CSerializedGame();
		public CSerializedVisitsSummaryData visitsData = new CSerializedVisitsSummaryData();
		public string emailVerificationUrl;
		public bool emailVerificationBonusAvailable;
		public int timeRegistered;
	}

	public class CSignInResponse : CAsyncResponse
	{
		public const string NAME = "SignInResponse";

		public CSignInData data = new CSignInData();

		public CSignInResponse()
			: base(NAME)
		{
		}

		public CSignInResponse(JSONNode _node)
			: base(NAME)
		{
			FromJson(_node);
		}

		public void FromJson(JSONNode _node)
		{
			// These keys are read without presence checks.
			data.keepAliveInterval = _node.GetProp("keep_alive").AsInt;
			data.syncInterval = _node.GetProp("sync").AsInt;
			data.serverTime = _node.GetProp("now").AsInt;
			data.timeLastUpdate = _node.GetProp("last_upd").AsInt;
			data.timeLastRequest = _node.GetProp("last_req").AsInt;
			data.timeLastLogin = _node.GetProp("last_login").AsInt;
			data.timeLastDailyLoginBonusClaimed = _node.GetProp("dlb_last_claim").AsInt;
			data.dailyLoginBonusLevel = _node.GetProp("dlb_level").AsInt;

			// The game state is parsed from the same top-level node, not from a child key.
			data.game.FromJSON(_node);

			// Without "visits", visitsData stays the empty instance created by the initializer.
			if (_node["visits"] != null)
				data.visitsData.FromJSON(_node["visits"]);

			if (_node["evb_url"] != null)
				data.emailVerificationUrl = _node["evb_url"].Value;

			// Presence alone sets the flag. The key's value is never read, so even a false value
			// yields true.
			if (_node["evb_avail"] != null)
				data.emailVerificationBonusAvailable = true;

			// If "registered" is absent, timeRegistered keeps its default of 0.
			if (_node["registered"] != null)
				data.timeRegistered = _node["registered"].AsInt;
		}
	}
}
