/*
 * Posts one typed game-service message over HTTP and turns the reply into a response object.
 * PostRequest wraps the payload with type, sequence number, build, platform, time and session, and
 * adds a sum field computed with CMiscUtils.MD5. It then queues the post with
 * CHttpRequestManager2. OnRequestDone checks transport errors, emptiness, parsing, checksum and
 * sequence number in that order. It then dispatches either a status response or a typed response
 * chosen by the stored request type.
 */
using Dralavia.Http;
using System;
using UnityEngine;

namespace HarborMaster
{
	public class CHTTPGameServiceRequest : CAsyncRequest, IAsyncRequest, IGameServiceRequest
	{
		public const string NAME = "CHTTPGameServiceRequest";

		public const string TYPE_SIGN_IN = "si";

		public const string TYPE_UPDATE_GAME_DATA = "upd";

		public const string TYPE_KEEP_ALIVE = "kpa";

		public const string TYPE_REQUEST_FOREIGN_HARBOR = "rfh";

		private CHTTPGameService mService;

		private long mRequest = -1L;

		/// <summary>
		/// Kept so OnRequestDone knows which typed response to build; each post overwrites it.
		/// </summary>
		private string mResponseType;

		/// <summary>
		/// The reply's seq must equal this string, so a reply to an earlier post of this instance
		/// is rejected with -73.
		/// </summary>
		private string mSequenceNumberAsString;

		public CHTTPGameServiceRequest(CHTTPGameService _service)
		{
			this.mService = _service;
		}

		public void SignIn()
		{
			this.PostRequest("si", null);
		}

		public void UpdateGameData(SimpleJSON.JSONNode _data)
		{
			this.PostRequest("upd", _data);
		}

		public void KeepAlive()
		{
			this.PostRequest("kpa", null);
		}

		public void RequestForeignHarbor(SimpleJSON.JSONNode _data)
		{
			this.PostRequest("rfh", _data);
		}

		private void PostRequest(string _type, SimpleJSON.JSONNode _data)
		{
			if (_data == null) {
				_data = new SimpleJSON.JSONClass();
			}
			// Aborts the request this instance queued earlier before its type and sequence number
			// are replaced.
			this.ReleaseResources();
			this.mResponseType = _type;
			this.mSequenceNumberAsString = this.mService.GenerateSequenceNumber().ToString();
			SimpleJSON.JSONNode jSONNode = new SimpleJSON.JSONClass();
			jSONNode["t"] = _type;
			jSONNode["d"] = _data;
			jSONNode["seq"] = this.mSequenceNumberAsString;
			jSONNode["v"] = CRGlobals.BUILD_ID;
			jSONNode["p"].AsInt = CRGlobals.GetPlatformId();
			jSONNode["ts"].AsInt = SRDateTime.Now().Seconds;
			jSONNode["sid"] = CAlvarioInteractionManager.Instance.sessionId;
			string message = jSONNode.ToString();
			CDralaviaDebug.Log("CHTTPGameServiceRequest: PostRequest msg=" + message);
			// The same recipe is applied to the reply's msg text in OnRequestDone, where a
			// mismatch gives error -72.
			string fieldValue = CMiscUtils.MD5(message + CMiscUtils.Calculate(NAME));
			UnityEngine.WWWForm wWWForm = new UnityEngine.WWWForm();
			wWWForm.AddField("msg", message);
			wWWForm.AddField("sum", fieldValue);
			Dralavia.Http.CHttpRequest2 cHttpRequest = new Dralavia.Http.CHttpRequest2(this.mService.GetServiceUri(), new Action<Dralavia.Http.CHttpRequest2>(this.OnRequestDone));
			cHttpRequest.form = wWWForm;
			this.mRequest = CHttpRequestManager2.Instance.AddRequest(cHttpRequest);
		}

		public void OnRequestDone(Dralavia.Http.CHttpRequest2 _request)
		{
			if (_request.HasErrors()) {
				CDralaviaDebug.LogError("CHTTPGameServiceRequest: Received error: " + _request.GetError());
				// Error codes used here: -50 transport failure, -71 empty or unparseable reply,
				// -72 checksum mismatch, -73 sequence mismatch, and -70 data the request type does
				// not handle.
				this.DispatchResponse(new CErrorResponse(-50, _request.GetError()));
				return;
			}
			CDralaviaDebug.Log("CHTTPGameServiceRequest: Received response: " + _request.www.text);
			if (string.IsNullOrEmpty(_request.www.text)) {
				this.DispatchResponse(new CErrorResponse(-71, "Response is empty"));
				return;
			}
			CHTTPGameServiceResponseData responseData = new CHTTPGameServiceResponseData();
			try {
				responseData.Parse(_request.www.text);
			}
			catch (Exception ex) {
				this.DispatchResponse(new CErrorResponse(-71, ex.ToString()));
				return;
			}
			CDralaviaDebug.Log("CHTTPGameServiceRequest: ResponseData: " + responseData.data.ToString());
			string checksum = CMiscUtils.MD5(responseData.msgAsString + CMiscUtils.Calculate(NAME));
			if (checksum != responseData.checksum) {
				this.DispatchResponse(new CErrorResponse(-72, responseData.checksum + " != " + checksum));
				return;
			}
			if (responseData.sequenceNumberAsString != this.mSequenceNumberAsString) {
				this.DispatchResponse(new CErrorResponse(-73, responseData.sequenceNumberAsString + " != " + this.mSequenceNumberAsString));
				return;
			}
			SimpleJSON.JSONNode data = responseData.data;
			// A scalar data value is a status code: 0 yields COkResponse, and any other number
			// becomes a CErrorResponse with that code.
			if (data is SimpleJSON.JSONData) {
				int code = -1;
				try {
					code = data.AsInt;
				}
				catch (SimpleJSON.JSONException ex) {
					this.DispatchResponse(new CErrorResponse(-71, ex.ToString()));
					return;
				}
				if (code == 0) {
					this.DispatchResponse(new COkResponse());
					return;
				}
				this.DispatchResponse(new CErrorResponse(code));
				return;
			}
			// Object data is accepted only for sign-in, foreign harbor and keep-alive; any other
			// type, including upd, reaches the -70 error below.
			switch (this.mResponseType) {
			case TYPE_SIGN_IN:
				// A session id in the sign-in reply replaces the stored one, so later posts send
				// it as sid.
				if (data["sid"] != null) {
					CAlvarioInteractionManager.Instance.ChangeSessionId(data["sid"].Value);
				}
				CSignInResponse signInResponse = new CSignInResponse(data);
				signInResponse.data.serverTime = this.AdjustServerTime(_request, signInResponse.data.serverTime);
				this.DispatchResponse(signInResponse);
				return;
			case TYPE_REQUEST_FOREIGN_HARBOR:
				this.DispatchResponse(new CForeignHarborResponse(data));
				return;
			case TYPE_KEEP_ALIVE:
				CKeepAliveResponse keepAliveResponse = new CKeepAliveResponse(data);
				keepAliveResponse.data.serverTime = this.AdjustServerTime(_request, keepAliveResponse.data.serverTime);
				this.DispatchResponse(keepAliveResponse);
				return;
			}
			this.DispatchResponse(new CErrorResponse(-70, "As a response to " + this.mResponseType + " the game did not expect data like: " + data.ToString()));
		}

		/// <summary>
		/// Adds half the request's measured duration, rounded to whole seconds. For a 1500 ms
		/// request, 1500 × 0.5 / 1000 = 0.75 rounds to 1, so 1 is added to the server time.
		/// </summary>
		private int AdjustServerTime(Dralavia.Http.CHttpRequest2 _request, int _serverTime)
		{
			_serverTime += (int)Math.Round(_request.duration.TotalMilliseconds * 0.5 / 1000.0);
			return _serverTime;
		}

		protected override void ReleaseResources()
		{
			if (this.mRequest != -1L)
			{
				CHttpRequestManager2.Instance.AbortRequest(this.mRequest);
			}
		}
	}
}
