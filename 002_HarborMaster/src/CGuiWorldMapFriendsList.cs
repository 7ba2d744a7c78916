/*
 * Fills a clipped list with one row per friend from CFriendsManager for the world map. Init stores
 * the parent map before creating rows, because each row receives it. Afterwards it records the
 * list's size and arrow position. The scroll position lives in a static field: it is saved after
 * every ScreenPostUpdate and restored once the rows are built, so a rebuilt list reopens where the
 * last one was.
 */
using System;
using System.Collections.Generic;
using MelveLio;
using HarborMaster.Gui;
using UnityEngine;
using HarborMaster;
using Stopwatch = System.Diagnostics.Stopwatch;
using Math = System.Math;

[dralaviaCreateWrapper]
public class CGuiWorldMapFriendsList : CClippedList<CGuiElement>
{
	Vector2 m_BarDimensions;
	Vector2 m_BackgroundDimensions;
	Vector2 m_SubtractedDimensions;
	Vector3 m_ArrowsLeftPos;
	CGuiWorldMap m_ParentGui;
	CGuiElement m_DefaultState;
	CGuiImageSliced m_Background;
	/// <summary>
	/// Static, so the value outlives any one list instance and is shared by all of them.
	/// </summary>
	static float s_ListPosition;
	//This is a MonoBehaviour.
	public void Init( CGuiWorldMap _Gui, CGuiImageSliced _Background )
	{
		m_Background = _Background;
		m_ParentGui = _Gui;
		CreateListElements( CFriendsManager.GetInstance().GetFriends() );
		m_BackgroundDimensions = _Background.Size;
		m_BarDimensions = Size;
		m_SubtractedDimensions = m_BackgroundDimensions - m_BarDimensions;
		m_ArrowsLeftPos = ArrowLeft.transform.localPosition;
		OnResolutionChanged();
	}

	public void CreateListElements( List<HarborMaster.Friend> _Friends )
	{
		HarborMaster.Friend friend;
		CGuiWorldMapFriendsElement friendElment;
		for ( int i = 0; i < _Friends.Count; ++i )
		{
			friend = _Friends[i];
			friendElment = CGuiFactory.CreateElement<CGuiWorldMapFriendsElement>( "GuiButton_WorldMapFriends" );
			friendElment.Start();
			AppendElement( friendElment );
			friendElment.Init( m_ParentGui, friend );
		}
		// The position is restored only after all rows are appended.
		ListPosition = s_ListPosition;
	}

	public override void ScreenPostUpdate( CGuiElement _Parent )
	{
		base.ScreenPostUpdate( _Parent );
		// Saved every frame, after base processing, so the latest scroll is kept.
		s_ListPosition = ListPosition;
	}

	public override void OnResolutionChanged()
	{
		// Only forwards to the base class; Init calls it once after setup.
		base.OnResolutionChanged();
	}
}
