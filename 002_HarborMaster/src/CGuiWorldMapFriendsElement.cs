/*
 * Shows one friend row on the world map, with name, level, avatar and a select button. Init finds
 * the child widgets and FromFriendsEntry fills them, tagging the button with "BtnSelectFriend".
 * The avatar appears only once the async request returns a texture to OnImage. A qualifying button
 * event on that tag tells the parent map which friend was selected.
 */
using MelveLio;
using UnityEngine;

[dralaviaCreateWrapper]
public class CGuiWorldMapFriendsElement : CGuiElement
{
	CGuiButton m_BtnAddOrView;
	CGuiTextBox m_TBFriendName;
	CGuiElement m_ImgFriendLevel;
	CGuiTextBox m_TBFriendLevel;
	CGuiElement m_ImgPlayer;
	CGuiWorldMap m_ParentGui;
	HarborMaster.Friend m_Friend;
	bool m_bStarted;
	static Vector3 s_DefaultScale = new Vector3(-1,-1,-1);

	public HarborMaster.Friend Friend { get { return m_Friend; } }

	public void Init( CGuiWorldMap _ParentGui, HarborMaster.Friend _Friend )
	{
		m_ParentGui = _ParentGui;
		AssignGuiElements();
		FromFriendsEntry( _Friend );
	}

	void AssignGuiElements()
	{
		m_BtnAddOrView = CUnityUtils.FindScript<CGuiButton>( gameObject, "BtnAddOrShow" );
		m_TBFriendName = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TextBoxName" );
		m_ImgPlayer = CUnityUtils.FindScript<CGuiElement>( gameObject, "ImgPlayer" );
		m_TBFriendLevel = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TB_PlayerLevel" );
		m_ImgFriendLevel = CUnityUtils.FindScript<CGuiElement>( gameObject, "Icon_PlayerLevel" );
		// The level stays blank until FromFriendsEntry writes the friend's level.
		m_TBFriendLevel.Text = string.Empty;
		
	}

	public void FromFriendsEntry( HarborMaster.Friend _Friend )
	{
		m_Friend = _Friend;
		
		m_ImgPlayer.RenderActive = false;
		m_ImgPlayer.Enabled = false;

		SetFriendName( _Friend.Name );
		SetFriendLevel( _Friend.Level );
		// This identifier is the one OnGuiButtonEvent matches to select the friend.
		m_BtnAddOrView.EventIdentifier = "BtnSelectFriend";
		AddImageRequest( _Friend );
		SetSaturationForElement(1.0f);
	}

	void SetFriendName( string _FriendName )
	{
		m_TBFriendName.Text = _FriendName;
		// Static and shared by all rows. The first call records the unfitted scale, and later
		// calls reset to it before FitToSize, so each name is fitted from the same base.
		if(s_DefaultScale.x < 0)
		{
			s_DefaultScale = m_TBFriendName.Scale;
		}else{
			m_TBFriendName.Scale = s_DefaultScale;
		}
		m_TBFriendName.FitToSize();
	}

	void SetFriendLevel(int _level)
	{
		m_TBFriendLevel.Text = _level.ToString();
	}

	void SetSaturationForElement( float _Saturation )
	{
		foreach ( Renderer renderer in gameObject.GetComponentsInChildren<Renderer>() )
		{
			if ( renderer != null )
			{
				// Renderers named "ImgRemove" keep their own saturation; all others get the given
				// value.
				if(renderer.name != "ImgRemove")
				{
					renderer.material.SetFloat( "_Saturation", _Saturation );
				}
			}
		}
	}

	void AddImageRequest( HarborMaster.Friend _Friend )
	{
		m_ImgPlayer.RenderActive = false;
		m_ImgPlayer.Enabled = false;

		_Friend.GetAvatarImageAsync( OnImage );
	}
	
	public override void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
	{
		// Counts as a click only when the reported state is normal, the button still reads pressed
		// and the pointer is over it. That is a release over the button; releasing after moving
		// off it does not select.
		if ( _eState == CStateObjects.EState.STATE_NORMAL && _Button.State == CStateObjects.EState.STATE_PRESSED && _Button.GetMouseOver() )
		{
			if ( _EventIdentifier == "BtnSelectFriend" )
			{
				m_ParentGui.SetSelectedFriend( m_Friend );
			}
		}
	}
	
	public void OnImage( Texture _texture )
	{
		// Without a texture the avatar stays hidden, as set by AddImageRequest.
		if ( _texture != null && m_ImgPlayer != null )
		{
			Renderer renderer = m_ImgPlayer.renderer;
			renderer.material.mainTexture = _texture;
			
			m_ImgPlayer.RenderActive = true;
			m_ImgPlayer.Enabled = true;
		}
	}
}
