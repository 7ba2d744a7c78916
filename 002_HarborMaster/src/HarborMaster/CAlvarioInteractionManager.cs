/*
 * Acts as the single access point for backend calls. AddManager registers either the HTTP
 * implementation or a dummy, both under one name. The constructor stores the new instance as
 * Instance, and OnAddManager seeds the services base URL from CRGlobals. Subclasses implement the
 * request methods and report results by firing the public delegates. BuildInterfaceUrl combines
 * the base URL and the session id held here into each request URL. GetErrorIfAny turns a finished
 * request into either an error response or null.
 */
using SimpleJSON;
using Dralavia.Http;

namespace HarborMaster 
{
	public abstract class CAlvarioInteractionManager : CDralaviaManagerBase
	{
		//--------------------------------------------------------------------------------
		// Members
		
		private static CAlvarioInteractionManager	mInstance;
		/// <summary>
		/// Stays "-1" until ChangeSessionId is called, and that value is sent as sid in every URL
		/// built before then.
		/// </summary>
		private string								pSessionId = "-1";
		private string								pServicesBaseUrl;
		
		//--------------------------------------------------------------------------------
		// Delegates
		
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> >	delegateServiceLocationResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >();
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> >	delegateUserInfoResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >();
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> >	delegateMobileDeleteAccountResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >();
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> >	delegateMobileLinkAccountResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >();
		
		//--------------------------------------------------------------------------------
		// Constructor
		
		public CAlvarioInteractionManager()
		{
			// Whichever subclass is constructed last becomes Instance; OnRemoveManager clears it
			// again.
			mInstance = this;
		}
		
		//--------------------------------------------------------------------------------
		// API
		
		public static void AddManager()
		{
			// Both branches register under the same name, so code that looks the manager up does
			// not depend on which one was chosen.
			if (CRGlobals.ALVARIO_INTERACTION_ENABLED)
			{
				CDralaviaMasterManager.Instance.AddManager<CAlvarioInteractionManagerImpl>("AlvarioInteractionManager");
			}
			else
			{
				CDralaviaMasterManager.Instance.AddManager<CAlvarioInteractionManagerDummy>("AlvarioInteractionManager");
			}
		}
		
		public static CAlvarioInteractionManager Instance
		{ 
			get
			{
				return mInstance; 
			}
		}

		public string sessionId
		{
			get
			{
				return pSessionId;
			}
		}

		public string servicesBaseUrl
		{
			get
			{
				return pServicesBaseUrl;
			}
		}


		public abstract void RequestServiceLocation();
		public abstract void RequestUserInfo(CRequestUserInfoParams _params);
		public abstract void RequestMobileLinkAccount(CRequestUserInfoParams _params);
		public abstract void RequestMobileDeleteAccount();
		public abstract void RequestNews(System.Action<SimpleJSON.JSONNode> _OnNews);
		
		//--------------------------------------------------------------------------------
		// CDralaviaPersistentManager implementation

		protected override void OnAddManager()
		{
			base.OnAddManager();

			ChangeServicesBaseUrl(CRGlobals.GAME_SERVICES_BASEURL);
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			mInstance = null;
		}
		
		public virtual void ReInit()
		{
		}
		
		//--------------------------------------------------------------------------------
		// Methods
		
		public void ChangeSessionId(string _sessionId)
		{
			CDralaviaDebug.Log("CAlvarioInteractionManager: New session id: " + _sessionId);
			pSessionId = _sessionId;
		}
		
		public void ChangeServicesBaseUrl(string _url)
		{
			CDralaviaDebug.Log("CAlvarioInteractionManager: New backend services base url: " + _url);
			pServicesBaseUrl = _url;
			
			// The error-log service URL follows the base URL only if the log manager already
			// exists; a log manager created later is not updated here.
			if(Dralavia.Logging.CHTTPLogManager.Instance != null)
			{
				Dralavia.Logging.CHTTPLogManager.Instance.loggingServiceURL = pServicesBaseUrl + "/errorLogService.php";
			}
		}

		public string BuildInterfaceUrl(string _filename)
		{
			// Example: base B, file "x.php", session "-1" and language "en" give
			// "B/x.php?sid=-1&lang=en", plus "&debugid=1" when
			// CRGlobals.SOLLAFEN_CONNECTION_ENABLED is false. Callers append further parameters
			// with "&".
			string res = servicesBaseUrl + "/" + _filename + "?sid=" + sessionId;

			//Append language flag
			res += "&lang=" + CLanguageManager.Instance.twoLetterCode;


			if(!CRGlobals.SOLLAFEN_CONNECTION_ENABLED)
			{
				// append dev information
				res += "&debugid=1";
			}
			return res;
		}

		public static CErrorResponse GetErrorIfAny(CHttpRequest2 _request)
		{
			CErrorResponse res = null;
			
			// Checks run in this order. A transport error gives code -50 with the request's error
			// text. An empty body or the literal "false" gives code -70. A body that parses whole
			// as a negative integer, such as "-3", becomes an error with that code. Anything else,
			// such as "12" or a JSON object, returns null, which callers treat as success.
			if( _request.HasErrors() )
			{
				res = new CErrorResponse(-50,_request.GetError());
			}
			else if (string.IsNullOrEmpty(_request.www.text) || _request.www.text == "false")
			{
				res = new CErrorResponse(-70);
			}
			else
			{
				string resultString = _request.www.text;
				int firstCharCode = 0;

				bool couldParse = int.TryParse(resultString, out firstCharCode);

				if (couldParse && firstCharCode < 0)
				{
					res = new CErrorResponse(firstCharCode, null);
				}
			}
			
			return res;
		}
	}
}
