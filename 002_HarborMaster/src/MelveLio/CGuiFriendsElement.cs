/*
 * Shows one slot of the friends list: either a friend, with name, level, remaining help actions
 * and avatar, or an empty "add friend" placeholder when given a null friend. Init looks up the
 * child GUI parts on first use. FromFriendsEntry then resets the visuals, subscribes to the
 * friend's help-action delegate, and sets the button's event identifier and colour saturation from
 * the friend's state. Button presses return through OnGuiButtonEvent, which dispatches on that
 * identifier to the action bar, the add-friend flow, a rejection info dialog or a yes/no removal
 * ending in OnFriendRemoved. The avatar arrives later in OnImage, and OnDestroy drops the delegate
 * subscription.
 */
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;
using System;
using Dralavia.Plugins.Alvario;

namespace MelveLio
{
	/////////////////////////////////////////////////////////////////////
	[dralaviaCreateWrapper]
	public class CGuiFriendsElement : CGuiElement 
	{
		/// <summary>
		/// Its EventIdentifier is rewritten for each friend state and is the value OnGuiButtonEvent
		/// dispatches on.
		/// </summary>
		private CGuiButton m_BtnAddOrView = null;
		private CGuiTextBox m_TBFriendName = null;
		
		private CGuiElement m_ImgFriendLevel = null;
		private CGuiTextBox m_TBFriendLevel = null;
		
		private CGuiElement m_ImgFriendAction = null;
		private CGuiTextBox m_TBFriendAction = null;
		
		private CGuiElement m_CheckFriendAction = null;
		
		private CGuiImage m_ImgPlayerDefault = null;
		private CGuiImage m_ImgRejected = null;
		private CGuiElement m_ImgPlayer = null;
		
		CMainGUI m_ParentGui = null;
		CGuiImage m_ImgAdd = null;
		
		private Friend m_Friend = null;
		public Friend Friend { get { return m_Friend; } }
		
		private bool m_bInitialized = false;
		private bool m_bStarted = false;
		
		/// <summary>
		/// A negative x means "not captured yet". The first SetFriendName stores the name box's
		/// scale here. Because the field is static, every element after that shares and restores
		/// that one scale.
		/// </summary>
		private static Vector3 s_DefaultScale = new Vector3( -1, -1, -1 );

		public void Init( CMainGUI _ParentGui, Friend _Friend)
		{
			// After the first Init, passing the same friend object again does nothing, and this
			// includes null for a placeholder. A different friend rebinds the slot.
			if ( m_bInitialized && ReferenceEquals( m_Friend, _Friend ) )
				return;
			
			m_ParentGui = _ParentGui;
			AssignGuiElements();
			// On a rebind, AssignGuiElements skips its lookups, so only the friend-dependent
			// visuals are redone.
			FromFriendsEntry( _Friend );
			
			m_bInitialized = true;
		}
		
		public void OnDestroy()
		{
			// Without this the friend would keep calling into this element after it is destroyed.
			if ( m_Friend != null )
				m_Friend.delegateHelpActionsChanged -= OnFriendHelpActionsChanged;
		}
		
		private void AssignGuiElements()
		{
			if (m_bInitialized == false)
			{
				m_BtnAddOrView = CUnityUtils.FindScript<CGuiButton>(this.gameObject, "BtnAddOrShow");
				m_TBFriendName = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "TextBoxName");
				m_ImgPlayerDefault = CUnityUtils.FindScript<CGuiImage>(this.gameObject, "ImgPlayerDefault");
				m_ImgPlayer = CUnityUtils.FindScript<CGuiElement>(this.gameObject, "ImgPlayer");
				m_ImgRejected = CUnityUtils.FindScript<CGuiImage>(this.gameObject, "ImgRejected");
				m_ImgAdd = CUnityUtils.FindScript<CGuiImage>(this.gameObject, "ImgAdd");
				
				m_TBFriendLevel = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "TB_PlayerLevel");
				m_ImgFriendLevel = CUnityUtils.FindScript<CGuiElement>(this.gameObject, "Icon_PlayerLevel");
				
				m_TBFriendAction = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "TB_FPEnergy");
				m_ImgFriendAction = CUnityUtils.FindScript<CGuiElement>(this.gameObject, "Icon_FPEnergy");
				m_CheckFriendAction = CUnityUtils.FindScript<CGuiElement>(this.gameObject, "Check_FPEnergy");
				
				// These start empty, and only the FRIEND state fills them.
				m_TBFriendLevel.Text = String.Empty;
				m_TBFriendAction.Text = String.Empty;
			}
		}
		
		private void FromFriendsEntry( Friend _Friend )
		{
			// Detach from the previously bound friend first, so a reused element follows only one
			// friend's help-action changes.
			if ( m_Friend != null )
				m_Friend.delegateHelpActionsChanged -= OnFriendHelpActionsChanged;
			
			m_Friend = _Friend;
			// Overlays are hidden on every bind; the FRIEND and RECEIVED_REJECTION branches turn
			// the ones they need back on.
			m_ImgRejected.RenderActive = false;
			
			m_ImgFriendLevel.Enabled = false;
			m_ImgFriendLevel.RenderActive = false;
			
			m_ImgFriendAction.Enabled = false;
			m_ImgFriendAction.RenderActive = false;
			
			m_CheckFriendAction.RenderActive = false;
			
			if ( m_Friend != null )
			{
				m_Friend.delegateHelpActionsChanged += OnFriendHelpActionsChanged;
				
				// The real avatar stays hidden and the default picture shows until OnImage
				// delivers a texture.
				m_ImgPlayer.RenderActive = false;
				m_ImgPlayer.Enabled = false;
			
				m_ImgPlayerDefault.RenderActive = true;
				m_ImgPlayerDefault.Enabled = true;
			
				SetFriendName( _Friend.Name );
				
				// Saturation stays 1 for FRIEND, RECEIVED_REQUEST and the asserted states. Pending
				// and rejected entries drop to 0.1, which greys them out.
				float fSaturation = 1;
				switch ( _Friend.State )
				{
				case Friend.EState.FRIEND:
					m_BtnAddOrView.EventIdentifier = "BtnViewFriend";
					
					m_ImgFriendLevel.Enabled = true;
					m_ImgFriendLevel.RenderActive = true;
				
					m_ImgFriendAction.Enabled = true;
					m_ImgFriendAction.RenderActive = true;
					
					SetFriendLevel( _Friend.Level );
					
					SetFriendHelpActionsLeft( _Friend.HelpActionsLeft );
					AddImageRequest( _Friend );
					
					fSaturation = 1.0f;
					break;
					
				case Friend.EState.SENT_REQUEST:
					
					m_BtnAddOrView.EventIdentifier = "BtnRequestPending";
					
					fSaturation = 0.1f;
					break;
					
				case Friend.EState.RECEIVED_REJECTION:
					
					m_BtnAddOrView.EventIdentifier = "BtnRejected";
					
					m_ImgRejected.RenderActive = true;
					fSaturation = 0.1f;
					break;
					
				case Friend.EState.SUGGEST_ADD:
				case Friend.EState.SUGGEST_INVITE:
				case Friend.EState.SENT_REJECTION:
					// These states count as invalid here. The code asserts, then still renders at
					// full saturation with the button identifier left as it was.
					CDralaviaDebug.Assert( false, "Friend with invalid state " + _Friend.State );
					break;
					
				case Friend.EState.RECEIVED_REQUEST:
					break;

				default:
					break;
				}
				
				SetSaturationForElement( fSaturation );
				
				m_ImgAdd.RenderActive = false;
				m_ImgAdd.Enabled = false;
			}
			else
			{
				// A null friend makes a placeholder whose button opens the add-friend flow.
				m_ImgPlayer.RenderActive = false;
				m_ImgPlayer.Enabled = false;
				
				m_ImgAdd.RenderActive = true;
				m_ImgAdd.Enabled = true;
				
				m_BtnAddOrView.EventIdentifier = "BtnAddFriend";
				
				SetSaturationForElement( 1.0f );
			}
		}
		
		private void SetFriendLevel( int _level )
		{
			m_TBFriendLevel.Text = _level.ToString();
		}
		
		public void SetFriendHelpActionsLeft( int _actionsLeft )
		{
			m_TBFriendAction.Text = _actionsLeft.ToString();
			
			// Zero remaining actions swaps the energy icon for a check mark. For example, 3 shows
			// the icon and "3", while 0 shows the check and "0".
			bool bAllHelpActionsDone = ( _actionsLeft == 0 );
			
			m_CheckFriendAction.RenderActive = bAllHelpActionsDone;
			m_ImgFriendAction.RenderActive = !bAllHelpActionsDone;
			m_ImgFriendAction.Enabled = !bAllHelpActionsDone;
		}
		
		private void SetFriendName( string _FriendName )
		{
			m_TBFriendName.Text = _FriendName;
			
			if ( s_DefaultScale.x < 0.0f )
				s_DefaultScale = m_TBFriendName.Scale;
			else
				m_TBFriendName.Scale = s_DefaultScale;
			
			// The scale is reset before fitting, so each name is fitted from the captured scale
			// rather than from whatever an earlier name left behind.
			m_TBFriendName.FitToSize();
		}
		
		private void SetSaturationForElement( float _Saturation )
		{
			// Covers every child renderer except one named ImgRemove. Reading rend.material gives
			// each renderer its own material instance in Unity.
			Renderer[] aRenderer = gameObject.GetComponentsInChildren<Renderer>();
			foreach ( Renderer rend in aRenderer )
			{
				if ( rend != null && rend.name != "ImgRemove" )
				{
					rend.material.SetFloat("_Saturation", _Saturation );
				}
			}
		}
		
		private void AddImageRequest( Friend _Friend )
		{
			m_ImgPlayer.RenderActive = false;
			m_ImgPlayer.Enabled = false;
			
			// The avatar loads asynchronously and is delivered to OnImage.
			_Friend.GetAvatarImageAsync( OnImage );
		}
		
		private void OnFriendHelpActionsChanged( int _helpActions )
		{
			// The delegate's argument is ignored; the count is read again from the bound friend.
			SetFriendHelpActionsLeft( m_Friend.HelpActionsLeft );
		}
		
				
		// delegate thrown from BTN
		public override void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier )
		{
			// Reacts only when the reported state is not pressed while the button is marked
			// pressed and the pointer is still over it, which is a release on the button.
			if ( _eState != CStateObjects.EState.STATE_PRESSED && _Button.State == CStateObjects.EState.STATE_PRESSED && _Button.GetMouseOver() )
			{
				if ( _EventIdentifier == "BtnViewFriend" )
				{
					if ( m_ParentGui != null )
						m_ParentGui.OpenFriendActionBar( this );
				}
				else if ( _EventIdentifier == "BtnAddFriend" )
				{
					// Anonymous users get the account-linking dialog instead of the add-friends
					// screen.
					if ( CUserInfoManager.Instance.IsAnonymous )
						CSollafenLinkAccountProcedureManager.Instance.ShowLinkAccountDialog( false );
					else
						CLogicQueueManager.Instance.QueueLogic<CGuiAddFriends>();
				}
				else if ( _EventIdentifier == "BtnRemoveFriend" )
				{
					ProcessRemoveFriend();
				}
				else if ( _EventIdentifier == "BtnRequestPending" )
				{
					if ( m_ParentGui != null )
						m_ParentGui.OpenFriendActionBar( this );
				}
				else if ( _EventIdentifier == "BtnRejected" )
				{
					CRDialogIds rInfo = new CRDialogIds( "DialogRejectionInfo", 10000, 10013 );
					// The friend's name is inserted into the rejection description.
					rInfo.DescriptionLocaParams = new object[] { this.m_Friend.Name };
					CLogicQueueManager.Instance.QueueLogic<CDialog>( rInfo );
				}
			}
		}
		
		public void ProcessRemoveFriend()
		{	
			CYesNoDialogParams rYesNoDialogParams = new CYesNoDialogParams()
			{
				identifier = "RemoveFriendDialog",
				titleLocaId = 10000,
				descLocaId  = 10012,
				DescriptionLocaParams = new object[] { m_Friend.Name }
			};
			
			CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>( rYesNoDialogParams );
			// The handler filters on the dialog identifier and on yes, so other results are
			// ignored.
			rYesNoDialogParams.delegateDialogResult += OnRemoveRequesterDialogResult;
		}
		
		private void OnRemoveRequesterDialogResult( CYesNoDialogResult _result )
		{	
			if (  _result != null && _result.identifier == "RemoveFriendDialog" && _result.yesPressed )
			{
				CDralaviaDebug.Assert( m_Friend != null );
				CFriendsManager.GetInstance().RemoveFriend( m_Friend.Id, OnFriendRemoved );
			}
		}
		
		private void OnFriendRemoved( CErrorResponse _Error )
		{
			// A null response or an error code of 0 counts as success and shows nothing.
			if ( _Error != null && _Error.errorCode != 0 )
			{
				int descLocaId = _Error.GetErrorCodeLocaId();
				CRDialogIds rDialogIds = new CRDialogIds( "FriendRemoveError", 10000, descLocaId );
				CLogicQueueManager.Instance.QueueLogic<CDialog>( rDialogIds );
			}
		}


		
		public void OnImage( Texture _texture )
		{
			// A null texture is ignored, so the default picture stays visible.
			if ( _texture != null && m_ImgPlayer != null)
			{
				Renderer renderer = m_ImgPlayer.renderer;
				
				renderer.material.mainTexture = _texture;
				
				m_ImgPlayer.RenderActive = true;
				m_ImgPlayer.Enabled = true;
			
				m_ImgPlayerDefault.RenderActive = false;
				m_ImgPlayerDefault.Enabled = false;
			}
		}
	}
}
