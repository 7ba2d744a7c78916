/*
 * Talks to the backend over HTTP. Each Request method builds a URL with BuildInterfaceUrl, queues
 * a CHttpRequest2 on CHttpRequestManager2 and names a private result method. Each result method
 * first runs GetErrorIfAny and passes any error on unchanged; otherwise it parses the body and
 * fires the matching delegate with a typed success response. User info and link requests post a
 * signed form built by PrepareRequestParams. News differs: the caller's callback travels as the
 * request's user data and receives a parsed node, or null after an error.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using Dralavia.Http;
using SimpleJSON;

namespace HarborMaster 
{
	public class CAlvarioInteractionManagerImpl : CAlvarioInteractionManager
	{
		/// <summary>
		/// Also feeds the request signature in PrepareRequestParams, so changing this value changes
		/// every hash sent.
		/// </summary>
		public const string NAME = "CAlvarioInteractionManagerImpl";
		//--------------------------------------------------------------------------------
		// CAlvarioInteractionManager implementation
		
		override public void ReInit()
		{
			base.ReInit();
		}
		
		override public void RequestServiceLocation()
		{
			string url = BuildInterfaceUrl("get_service.php");
			url += "&v=" + CRGlobals.BUILD_ID + "&p=" + CRGlobals.GetPlatformId(); //example: 1000700&p=1
			
			CHttpRequest2 request = new CHttpRequest2(url, ServiceLocationResult);
			CHttpRequestManager2.Instance.AddRequest(request);
		}
		
		private void ServiceLocationResult(CHttpRequest2 _request)
		{
			CAsyncResponse response = null;
			
			CErrorResponse errr = GetErrorIfAny(_request);
			if(errr != null)
			{
				response = errr;
			}
			else
			{
				CDralaviaDebug.Log("RequestServiceLocation response: " + _request.www.text);
				SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(_request.www.text);
				// "url" is read unconditionally, while "ovr" is optional and leaves
				// overridePlatform false when absent.
				string	baseUrl = node.GetProp("url").Value;
				bool	overridePlatform = false;
				if (node["ovr"] != null)
				{
					overridePlatform = node["ovr"].AsBool;
				}

				
				response = new CRequestServiceLocationResponse(overridePlatform, baseUrl);
			}
			
			CDralaviaDebug.Log("RequestServiceLocation response: " + response.ToString());
			delegateServiceLocationResponse.fire(response);
			
		}
		
		
		override public void RequestUserInfo(CRequestUserInfoParams _params)
		{
			CDralaviaDebug.Log("RequestUserInfo with params: " + _params.Serialize().ToString());
			
			string url = BuildInterfaceUrl("user_info.php")  + "&cmd=getdata";
			CHttpRequest2 request = new CHttpRequest2(url, RequestUserInfoResult);
			
			request.form = PrepareRequestParams(_params);
			
			CHttpRequestManager2.Instance.AddRequest(request);
			
		}
		
		private void RequestUserInfoResult(CHttpRequest2 _request)
		{
			CAsyncResponse response = null;
			
			CErrorResponse errr = GetErrorIfAny(_request);
			if(errr != null)
			{
				response = errr;
			}
			else
			{
				JSONNode resultNode = JSON.Parse(_request.www.text);
				CSerializedUserInfo	serialData = new CSerializedUserInfo(resultNode);
				response = new CRequestUserInfoResponse(serialData);

				CDralaviaDebug.Log("RequestUserInfo response: " + _request.www.text);
			}

			CDralaviaDebug.Log("RequestUserInfo response: " + response.ToString());
			delegateUserInfoResponse.fire(response);
		}
		
		//--------------------------------------------------------------------------------
		// mobile - interface
		
		
		override public void RequestMobileDeleteAccount()
		{
			string url = BuildInterfaceUrl("user_info.php")  + "&cmd=delete";
			// Delete sends no form, only the session id and the other query parameters from
			// BuildInterfaceUrl.
			CHttpRequestManager2.Instance.AddRequest(url, MobileDeleteAccountResult);
		}
		
		private void MobileDeleteAccountResult(CHttpRequest2 _request)
		{
			CAsyncResponse response = null;
			
			
			CErrorResponse errr = GetErrorIfAny(_request);
			if(errr != null)
			{
				response = errr;
			}
			else
			{
				// Any body that GetErrorIfAny accepts counts as success; its content is not read.
				response = new COkResponse();
			}
			
			CDralaviaDebug.Log("delete account response: " + response.ToString());
			delegateMobileDeleteAccountResponse.fire(response);
		}




		override public void RequestMobileLinkAccount(CRequestUserInfoParams _params)
		{
			
			string url = BuildInterfaceUrl("user_info.php")  + "&cmd=link";
			CHttpRequest2 request = new CHttpRequest2(url, MobileLinkAccountResult);
			
			request.form = PrepareRequestParams(_params);
			
			CHttpRequestManager2.Instance.AddRequest(request);
			
		}
		
		private void MobileLinkAccountResult(CHttpRequest2 _request)
		{
			CAsyncResponse response = null;
			
			
			CErrorResponse errr = GetErrorIfAny(_request);
			if(errr != null)
			{
				response = errr;
			}
			else
			{
				response = new COkResponse();
			}
			
			CDralaviaDebug.Log("link account response: " + response.ToString());
			delegateMobileLinkAccountResponse.fire(response);
		}
		
		//--------------------------------------------------------------------------------
		// Utility methods

		WWWForm PrepareRequestParams(CRequestUserInfoParams _params)
		{
			JSONNode requestParams = _params.Serialize();
			string json = requestParams.ToString();
			
			// The hash covers the exact JSON string placed in field "p" plus a value
			// CMiscUtils.Calculate derives from NAME, so "p" and "s" must be built from the same
			// string.
			string hash = CMiscUtils.MD5(json + CMiscUtils.Calculate(NAME));
			WWWForm form = new WWWForm();
			form.AddField("p", json);
			form.AddField("s", hash);
			return form;
		}
		
		// app info

		override public void RequestNews(Action<SimpleJSON.JSONNode> _OnNews)
		{
			string url = BuildInterfaceUrl("get_news.php") + "&cmd=get";
			CDralaviaDebug.Log("NewsRequestUrl: " + url);
			// The callback is attached as user data and read back in RequestNewsResult rather than
			// stored on the manager, so overlapping news requests each keep their own.
			CHttpRequest2 request = new CHttpRequest2(url, RequestNewsResult, _OnNews);
			
			CHttpRequestManager2.Instance.AddRequest(request);
		}
		
		
		private void RequestNewsResult(CHttpRequest2 _request)
		{
			CErrorResponse errr = GetErrorIfAny(_request);
			// Stays null on error, so the relayed callback receives null instead of a node and
			// must handle both.
			JSONNode resultNode = null;
			
			if(errr != null)
			{
				CDralaviaDebug.Log("RequestNews response error: " + errr.ToString());

			}
			else
			{				
				resultNode = JSON.Parse(_request.www.text);
				
				CDralaviaDebug.Log("RequestNews response: " + _request.www.text);
			}

			// relay
			if(_request.m_UserData is Action<SimpleJSON.JSONNode>)
			{
				(_request.m_UserData as Action<SimpleJSON.JSONNode>)(resultNode);
			}

		}
	}
}
