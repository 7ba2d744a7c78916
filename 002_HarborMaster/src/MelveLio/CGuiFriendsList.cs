/*
 * Builds a paged, horizontally scrolling list of friend slots for the main GUI and pads it with
 * empty add-friend placeholders. Init subscribes to the friends manager's all-friends-obtained
 * delegate, fills the list immediately, and starts showing received friend requests one dialog at
 * a time. It then records the background and arrow defaults and calls OnResolutionChanged, which
 * fits the page width to whole elements and rebuilds the list. Each answer to a request dialog
 * moves on to the next request. DeInit unsubscribes and removes all elements.
 */
using UnityEngine;
using HarborMaster;
using System.Collections.Generic;
using HarborMaster.Gui;

namespace MelveLio
{
	[dralaviaCreateWrapper]
	public class CGuiFriendsList : CClippedList<CGuiElement>
	{
		/// <summary>
		/// Number of pixels over the edge of fade area above and below which we fade away
		/// </summary>
		public static float FadeOutDistance = -100.0f;
		
		Vector2 m_v2DefaultSize;
		Vector2 m_v2BGDefaultSize;
		Vector2 m_v2BGDefaultPos;
		Vector2 m_v2SizeOffset;
		Vector3 m_vListArrowDefaultPos;
		
		CMainGUI m_MainGui = null;
		CGuiElement m_ButtonDescription = null;
		CGuiImageSliced m_imgBackground;
		
		/// <summary>
		/// Requests still to be shown; the head is removed before its dialog is queued.
		/// </summary>
		List<Friend> m_CurrentFriendRequests = new List<Friend>();
		
		public void Init( CMainGUI _Gui, CGuiImageSliced _Background )
		{
			m_MainGui = _Gui;
			m_imgBackground = _Background;
			CFriendsManager.GetInstance().AllFriendsObtainedDelegate += OnFriendsListReceived;
			// Called directly with a null response so the list fills from the manager's current
			// data without waiting for the delegate.
			OnFriendsListReceived( null );
			ProcessFriendRequests();
			
			m_v2BGDefaultSize = _Background.Size;
			m_v2BGDefaultPos = (Vector2)_Background.transform.localPosition;
			m_v2DefaultSize = this.Size;
			// The margin between background and list, reapplied when the background is resized to
			// follow the list.
			m_v2SizeOffset = (m_v2BGDefaultSize - m_v2DefaultSize);
			m_vListArrowDefaultPos = ArrowLeft.transform.localPosition;
			OnResolutionChanged();
		}
		
		public void DeInit()
		{
			if ( CFriendsManager.GetInstance() != null )
				CFriendsManager.GetInstance().AllFriendsObtainedDelegate -= OnFriendsListReceived;
			
			RemoveAllElements();
		}
		
		public void OnFriendsListReceived( CAsyncResponse _response )
		{
			List<Friend> friends = CFriendsManager.GetInstance().GetFriends();
			UpdateList( friends );
		}
		
		public void ProcessFriendRequests()
		{
			m_CurrentFriendRequests = CFriendsManager.GetInstance().GetRequestingFriends();
			
			ProcessNextFriendsRequestReceived();
		}
		
		private void ProcessNextFriendsRequestReceived()
		{
			if ( m_CurrentFriendRequests.Count > 0 )
			{
				Friend elem = m_CurrentFriendRequests[0];
				m_CurrentFriendRequests.Remove(elem);
				AddFriendRequestReceived( elem );
			}
		}
				
		private void UpdateList( List<Friend> _friends )
		{
			RemoveAllElements();
			
			for ( int i = 0; i < _friends.Count; ++i )
			{
				Friend friend = _friends[i];
				
				// Before a friend would take a page's last slot, a placeholder goes there and the
				// friend moves to the next page. With 5 per page and 6 friends: friends 0–3,
				// placeholder, friends 4–5, then 3 padding placeholders, for 10 slots in all.
				if ( ( Elements.Count % NumElementsPerPage ) == ( NumElementsPerPage - 1 ) )
				{
					if ( CFriendsManager.GetInstance().GetFriends().Count > 0 )
						AppendMockList();
				}
				
				AppendFriendListElement( friend );
			}
			
			// With no friends the list stays empty instead of showing placeholder pages.
			if ( CFriendsManager.GetInstance().GetFriends().Count > 0 )
			{
				while ( ( Elements.Count % NumElementsPerPage ) != 0 )
					AppendMockList();
			}
		}
		
		private void AppendMockList( )
		{
			CGuiFriendsElement elem = CGuiFactory.CreateElement<CGuiFriendsElement>( "GuiButton_Friends" );
			elem.Start();
			
			AppendElement( elem );
			// A null friend turns the new element into an add-friend placeholder.
			elem.Init( m_MainGui, null );
		}
		
		private void AppendFriendListElement( Friend illust )
		{
			CGuiFriendsElement elem = CGuiFactory.CreateElement<CGuiFriendsElement>( "GuiButton_Friends" );
			elem.Start();
			
			AppendElement( elem );
			elem.Init( m_MainGui, illust );
		}
		
		private void AddFriendRequestReceived(Friend _FriendRequest )
		{
			CMultiChoiceDialogParams rParams = new CMultiChoiceDialogParams ();
			rParams.m_DescLocaId = 10010;
			rParams.m_TitleLocaId = 10000;
			rParams.m_DescriptionLocaParams = new object[] { _FriendRequest.Name };
			rParams.m_Identifier = "FriendRequestPopup";
			// Yes and No continue the chain through their response callbacks, and Later continues
			// it directly. Any other button ends the chain.
			rParams.DialogCallback = delegate(string _id, string _Button)
			{
				if ( _Button == "BtnYes" )
				{
					CFriendsManager.GetInstance().AcceptFriendRequest( _FriendRequest.Id, OnFriendAccepted );
				}
				else if ( _Button == "BtnNo" )
				{
					CFriendsManager.GetInstance().RejectFriendRequest( _FriendRequest.Id, OnFriendRejected );
				}
				else if ( _Button == "BtnLater" )
				{
					ProcessNextFriendsRequestReceived();
				}
			};
			
			CLogicQueueManager.Instance.QueueLogic<CMultiChoiceDialog>( rParams );
		}
		
		private void OnFriendAccepted( CErrorResponse _response )
		{
			CDralaviaDebug.Log( "Received AcceptFriend response: " + _response );
			
			// A null response is treated as success, and the next request is shown either way.
			if ( _response != null )
			{
				if ( _response.errorCode != 0 )
				{
					int descLocaId = _response.GetErrorCodeLocaId();
					CRDialogIds rDialogIds = new CRDialogIds( "FriendAcceptError", 10000, descLocaId );
					CLogicQueueManager.Instance.QueueLogic<CDialog>( rDialogIds );
				}
			}
			
			ProcessNextFriendsRequestReceived();
		}
		
		private void OnFriendRejected( CErrorResponse _response )
		{
			CDralaviaDebug.Log( "Received RejectFriend response: " + _response );
			
			if ( _response != null )
			{
				if ( _response.errorCode != 0 )
				{
					int descLocaId = _response.GetErrorCodeLocaId();
					CRDialogIds rDialogIds = new CRDialogIds( "FriendRejectError", 10000, descLocaId );
					CLogicQueueManager.Instance.QueueLogic<CDialog>( rDialogIds );
				}
			}
			
			ProcessNextFriendsRequestReceived();
		}

		public override void OnResolutionChanged()
		{
			// Sizing needs a built element to measure; until one exists, only the clip offset and
			// the base update run.
			if( Elements != null && Elements.First != null && Elements.First.Value != null )
			{
				Vector3 v3CurrentPos = transform.position;
				float fGuiLeft = v3CurrentPos.x;
				Vector3 v3VirtualMax = CGuiManager.Instance.GetVirtualResolutionHalf();
				// Example: list x 200 and half virtual width 512 give 662. With 120-wide elements
				// that is floor(5.51) = 5 elements per page.
				float fWidth = (fGuiLeft + v3VirtualMax.x) - 50.0f; //50 for big arrow offset and half element width
				
				Vector2 v2ElementSize = Elements.First.Value.Size;
				int iWholeElements = Mathf.FloorToInt(fWidth / v2ElementSize.x);
				
				Size = new Vector2(v2ElementSize.x * iWholeElements, Size.y);
				NumElementsHorizontal = iWholeElements;
				NumElementsPerPage = iWholeElements;
				
				m_imgBackground.SetDimensions( (Vector3) (Size + m_v2SizeOffset) );
				
				SetDirty();
				// The arrow moves one element width for each element fewer than five. With 3
				// elements of 120 it shifts 2·120−5 = 235; with 5 it shifts −5.
				ArrowLeft.transform.localPosition =
					m_vListArrowDefaultPos + new Vector3((5-iWholeElements) * v2ElementSize.x - 5.0f, 0.0f, 0.0f);
			}
			
			// When the background sits below its default, the clip rect is raised by
			// −FadeOutDistance, which is 100 with the default value.
			if( m_imgBackground.transform.localPosition.y < m_v2BGDefaultPos.y )
			{
				m_vClipRectAdditionalOffset = new Vector3( 0.0f, -FadeOutDistance, 0.0f );
			}
			else
			{
				m_vClipRectAdditionalOffset = Vector3.zero;
			}
			
			base.OnResolutionChanged();
			//We need to call this here, because we only know the real element number at this time
			this.UpdateList(CFriendsManager.GetInstance().GetFriends());
		}
	}
}
