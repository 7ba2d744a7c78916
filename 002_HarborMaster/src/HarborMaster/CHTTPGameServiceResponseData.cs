/*
 * Unpacks the server's reply envelope: an outer JSON object with msg and sum, where msg is
 * URL-escaped JSON text holding seq and data. Any missing field throws GameServiceException, which
 * the request catches and turns into error -71.
 */
using SimpleJSON;
using UnityEngine;

namespace HarborMaster
{
	/// <summary>
	/// The object that reflects the response the game server sends for any requests
	/// of the game.
	/// </summary>
	public class CHTTPGameServiceResponseData
	{
		/// <summary>
		/// the transaction checksum.
		/// </summary>
		public string checksum;

		public string sequenceNumberAsString;

		public string msgAsString;

		public SimpleJSON.JSONNode data;

		public void Parse(string _response)
		{
			SimpleJSON.JSONNode noderesponse = SimpleJSON.JSONNode.Parse(_response);
			SimpleJSON.JSONNode node = noderesponse["msg"];
			if (node == null) {
				throw new GameServiceException("Response json is missing 'msg' field");
			}
			SimpleJSON.JSONNode node2 = noderesponse["sum"];
			if (node2 == null) {
				throw new GameServiceException("Response json is missing 'sum' field.");
			}
			this.checksum = node2.Value;
			// Kept in its escaped form, since the request recomputes the checksum over this exact
			// text rather than the unescaped one.
			this.msgAsString = node.Value;
			string unEscapeURL = UnityEngine.WWW.UnEscapeURL(this.msgAsString);
			SimpleJSON.JSONNode jSONNode = SimpleJSON.JSONNode.Parse(unEscapeURL);
			SimpleJSON.JSONNode jSONNode2 = jSONNode["seq"];
			if (jSONNode2 == null) {
				throw new GameServiceException("Response msg json is missing 'seq' field.");
			}
			this.sequenceNumberAsString = jSONNode2.Value;
			SimpleJSON.JSONNode jSONNode3 = jSONNode["data"];
			if (jSONNode3 == null) {
				throw new GameServiceException("Response msg json is missing 'data' field.");
			}
			this.data = jSONNode3;
		}
	}
}
