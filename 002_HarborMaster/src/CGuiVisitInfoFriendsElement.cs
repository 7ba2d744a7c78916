/*
 * Shows one friend row in the visit-info dialog. Init stores the parent dialog and finds the name
 * text box and avatar image, then FromFriendsEntry fills the row. The avatar stays hidden until
 * the friend's async avatar request calls OnImage with a texture. Init must run first, because
 * FromFriendsEntry uses the child references it assigns.
 */
using MelveLio;
using UnityEngine;

[dralaviaCreateWrapper]
public class CGuiVisitInfoFriendsElement : CGuiElement
{
	CGuiTextBox m_TBFriendName;
	CGuiElement m_ImgPlayer;
	CVisitInfoDialog m_ParentGui;
	HarborMaster.Friend m_Friend;
	bool m_bStarted;
	/// <summary>
	/// Shared by all rows. The negative x marks it as unset, so the first call records the text box
	/// scale. Later calls restore that scale before FitToSize, so each name is fitted from the same
	/// starting scale.
	/// </summary>
	static Vector3 s_DefaultScale = new Vector3( -1, -1, -1 );

	public HarborMaster.Friend Friend { get { return m_Friend; } }

	public void Init( CVisitInfoDialog _ParentGui, HarborMaster.Friend _Friend )
	{
		m_ParentGui = _ParentGui;
		AssignGuiElements();
		FromFriendsEntry( _Friend );
	}

	void AssignGuiElements()
	{
		m_TBFriendName = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TextBoxName" );
		m_ImgPlayer = CUnityUtils.FindScript<CGuiElement>( gameObject, "ImgPlayer" );
	}

	public void FromFriendsEntry( HarborMaster.Friend _Friend )
	{
		m_Friend = _Friend;
		
		m_ImgPlayer.RenderActive = false;
		m_ImgPlayer.Enabled = false;

		SetFriendName( _Friend.Name );
		AddImageRequest( _Friend );
		// Saturation is set to 1 on every child renderer except one named "ImgRemove".
		SetSaturationForElement(1.0f);
	}

	void SetFriendName( string _FriendName )
	{
		m_TBFriendName.Text = _FriendName;
		if(s_DefaultScale.x < 0)
		{
			s_DefaultScale = m_TBFriendName.Scale;
		}else{
			m_TBFriendName.Scale = s_DefaultScale;
		}
		m_TBFriendName.FitToSize();
	}

	void SetSaturationForElement( float _Saturation )
	{
		foreach ( Renderer renderer in gameObject.GetComponentsInChildren<Renderer>() )
		{
			if ( renderer != null )
			{
				if(renderer.name != "ImgRemove")
				{
					// Accessing renderer.material gives each renderer its own material instance,
					// so the value does not touch the shared asset.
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
	
	public void OnImage( Texture _texture )
	{
		// A null texture, or an image reference that is gone, leaves the avatar hidden.
		if ( _texture != null && m_ImgPlayer != null )
		{
			Renderer renderer = m_ImgPlayer.renderer;
			renderer.material.mainTexture = _texture;
			
			m_ImgPlayer.RenderActive = true;
			m_ImgPlayer.Enabled = true;
		}
	}
}
