/*
 * Fills a clipped list with one row per friend for the visit-info dialog. Init stores the parent
 * dialog before creating rows, because each row receives it. It then records the background size,
 * the list's own size, their difference and the left arrow's position.
 */
using System.Collections.Generic;
using MelveLio;
using HarborMaster.Gui;
using UnityEngine;

[dralaviaCreateWrapper]
public class CGuiVisitInfoFriendsList : CClippedList<CGuiElement>
{
	Vector2 m_BarDimensions;
	Vector2 m_BackgroundDimensions;
	Vector2 m_SubtractedDimensions;
	Vector3 m_ArrowsLeftPos;
	CVisitInfoDialog m_ParentGui;
	CGuiElement m_DefaultState;
	CGuiImageSliced m_Background;
	
	//This is a MonoBehaviour.
	public void Init( List<HarborMaster.Friend> _friends, CVisitInfoDialog _Gui, CGuiImageSliced _Background )
	{
		m_Background = _Background;
		m_ParentGui = _Gui;
		CreateListElements( _friends );
		m_BackgroundDimensions = _Background.Size;
		m_BarDimensions = Size;
		m_SubtractedDimensions = m_BackgroundDimensions - m_BarDimensions;
		m_ArrowsLeftPos = ArrowLeft.transform.localPosition;
	}

	public void CreateListElements( List<HarborMaster.Friend> _Friends )
	{
		HarborMaster.Friend friend;
		CGuiVisitInfoFriendsElement friendElment;
		for ( int i = 0; i < _Friends.Count; ++i )
		{
			friend = _Friends[i];
			friendElment = CGuiFactory.CreateElement<CGuiVisitInfoFriendsElement>( "GuiButton_VisitInfoFriends" );
			// Each row is started by hand so its children exist before it is appended and Init
			// looks them up.
			friendElment.Start();
			AppendElement( friendElment );
			friendElment.Init( m_ParentGui, friend );
		}
	}
}
