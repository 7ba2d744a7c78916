/*
 * Answers requests locally when Alvario interaction is disabled. Each request is deferred through
 * CTweenUtils.CallDelayed and produces a fixed result. That result is fired on the same delegate
 * the HTTP implementation uses, so callers handle both alike.
 */
using UnityEngine;
using SimpleJSON;
using Dralavia.Http;

namespace HarborMaster
{
	public class CAlvarioInteractionManagerDummy : CAlvarioInteractionManager
	{
		//--------------------------------------------------------------------------------
		// CAlvarioInteractionManager implementation
		
		override public void ReInit()
		{
			base.ReInit();
		}
		
		override public void RequestServiceLocation()
		{
			CTweenUtils.CallDelayed(RequestServiceLocationResult); 
		}
		
		
		override public void RequestUserInfo(CRequestUserInfoParams _params)
		{
			CTweenUtils.CallDelayed(() => 
			                    {
				CSerializedUserInfo userInfo = new CSerializedUserInfo();
				userInfo.userId = "666";
				userInfo.imageUrl = "https://cdn.example/img/avatar/avatar_79.jpg";
				// Portal id and username are only filled for non-anonymous requests; CUserInfo
				// counts a user as anonymous when its portal id is null.
				if(!_params.IsAnonymousRequest())
				{
					userInfo.portalId = "666";
					userInfo.username = "Guest";
				}			
				CRequestUserInfoResponse r = new CRequestUserInfoResponse(userInfo);
				delegateUserInfoResponse.fire(r);
			});
		}
		
		//--------------------------------------------------------------------------------
		// 2nd and 3rd stage methods

		private void RequestServiceLocationResult()
		{
			// Never overrides the platform, and returns the same base URL that OnAddManager
			// already set.
			CRequestServiceLocationResponse r = new CRequestServiceLocationResponse(false, CRGlobals.GAME_SERVICES_BASEURL);
			delegateServiceLocationResponse.fire(r);
		}
		
		override public void RequestMobileLinkAccount(CRequestUserInfoParams _params)
		{
			CTweenUtils.CallDelayed(() => 
			                        {
				COkResponse r = new COkResponse();
				delegateMobileLinkAccountResponse.fire(r);
			});
			
		}
		
		override public void RequestMobileDeleteAccount()
		{
			CTweenUtils.CallDelayed(() => 
			                        {
				COkResponse r = new COkResponse();
				delegateMobileDeleteAccountResponse.fire(r);
			});
			
		}

		override public void RequestNews(System.Action<SimpleJSON.JSONNode> _OnNews)
		{
			CTweenUtils.CallDelayed(() => {
				if(_OnNews != null)
				{
					// Hands the callback a parsed empty JSON array, so it always gets a node with
					// no entries rather than null.
					_OnNews( SimpleJSON.JSON.Parse("[]") );
				}
			});
		}
		
	}
}
