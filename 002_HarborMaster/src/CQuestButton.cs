/*
 * Shows one quest as a GUI indicator. Init binds it to a CQuest and finds the child button, done
 * icon, portrait and bubble. The state setter switches the marker sprite, pulse animation and
 * shine. ScreenUpdate polls the quest: it switches to COMPLETED once the reward is collectable,
 * and while IN_PROGRESS it refreshes the bubble at most about once per second with the text of the
 * first unmet condition. The bubble shows only when both the last normal request and a separate
 * force flag are on. Init must precede ScreenUpdate.
 */
using MelveLio;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

// Visual quest indicator.

[dralaviaCreateWrapper]
public class CQuestButton : CGuiElement
{
	CGuiButton m_guiButton;

	CQuest m_Quest;
	
	// ===
	// === STATE SYSTEM ===
	// ===
	
	SRDateTime m_LastUpdate = SRDateTime.Invalid;
	
	CGuiImage	m_IconDone;

	CGuiImageSliced m_Bubble;
	CGuiTextBox		m_TBBubble;

	public CQuestButton()
	{
	}

	public bool QuestBubbleAllowed { get { return m_QuestBubbleAllowed; } set { m_QuestBubbleAllowed = value; }}

	// ===
	// === HELPERS ===
	// ===

	// GUI Button
	
	public CGuiButton guiButton
	{
		get 
		{
			return m_guiButton;
		}
	}

	// ===
	// === INITIALIZERS ===
	// ===

	public void Init( CQuest _Quest )
	{
		m_Quest = _Quest;

		m_guiButton = GetComponentInChildren<CGuiButton>();
		CDralaviaDebug.Assert( m_guiButton != null, "QuestButton needs a CGuiButton component among its children." );
		m_guiButton.name = name;

		m_IconDone = CUnityUtils.FindScript<CGuiImage>( gameObject, "ImgIconDone" );
		CDralaviaDebug.Assert( m_IconDone != null, "ImgIconDone is missing." );

		m_IconDone.RenderActive = false;

		CGuiImage questGiverImg = CUnityUtils.FindScript<CGuiImage>( gameObject, "QuestGiverPortrait_01" );
		// The portrait sprite is chosen by the small-portrait name the quest gives.
		questGiverImg.Sprite.spriteId = questGiverImg.Sprite.collection.GetSpriteIdByName( _Quest.GetPortraitSmallName() );

		m_Bubble = CUnityUtils.FindScript<CGuiImageSliced>( gameObject, "QuestBubble" );
		m_Bubble.Start();

		m_TBBubble = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TxQuestBubble" );
		m_Bubble.Start();

		// Starts with the bubble hidden; this also records hidden as the last normal request.
		SetBubble( null );
	}

	public void FlyIn()
	{
		Vector3 pos = guiButton.transform.localPosition;
		// The button tweens from 300 units left back to its current x over 0.8 s, after a 0.75 s
		// delay; only x is animated.
		pos.x -= 300;

		HOTween.From(
			guiButton.transform
			, 0.8f
			, new TweenParms()
			.Prop("localPosition", new PlugVector3X( pos.x, EaseType.EaseOutBack, false ))
			.Delay(0.75f)
			);

	}

	public void SetPulseAnimActive( bool _active )
	{
		// Looks up "QuestGiverBg" on each call; its Animation is played or stopped.
		CGuiElement bgAnimated = CUnityUtils.FindScript<CGuiElement>( gameObject, "QuestGiverBg" );
		Animation anim = bgAnimated.GetComponent<Animation>();
		if ( _active )
		{
			anim.Play();
		}
		else
		{
			anim.Stop();
		}

	}

	public void SetShineVisible( bool _visible )
	{
		CGuiElement shine = CUnityUtils.FindScript<CGuiElement>( gameObject, "Shine" );
		if ( shine != null )
		{
			shine.RenderActive = _visible;
			shine.Enabled = _visible;
		}

		// The animation is only driven when the shine exists.
		if ( shine == null )
		{
			// No shine means nothing to animate, so the call ends here.
			return;
		}
		Animation anim = shine.GetComponentInChildren<Animation>();

		if ( _visible )
		{
			anim.wrapMode = WrapMode.Loop;
			anim.Play();
		}
		else
		{
			anim.Stop();
		}
	}

	public void SetDoneMarkerToCheckedSprite()
	{
		int checkedSpriteId = m_IconDone.Sprite.GetSpriteIdByName("icon_QUESTCHECK");
		m_IconDone.Sprite.spriteId = checkedSpriteId;
	}

	public void SetDoneMarkerToAttentionSprite()
	{
		int attentionSpriteId = m_IconDone.Sprite.GetSpriteIdByName("icon_ATTENTION");
		m_IconDone.Sprite.spriteId = attentionSpriteId;
	}

	public void SetDoneMarkerVisible( bool _visible )
	{
		m_IconDone.RenderActive = _visible;
	}

	public EState state
	{
		set
		{
			m_state = value;
			// NONE has no case, so setting it only stores the value. IN_PROGRESS hides the marker
			// but keeps its last sprite.
			switch ( m_state )
			{
			case EState.NEW:
			{
				SetDoneMarkerToAttentionSprite();
				SetDoneMarkerVisible( true );
				SetPulseAnimActive( true );
				SetShineVisible( true );
			}break;

			case EState.IN_PROGRESS:
			{
				SetDoneMarkerVisible( false );
				SetPulseAnimActive( false );
				SetShineVisible( false );
			}break;
			

			case EState.COMPLETED:
			{
				SetBubble( null );

				SetPulseAnimActive( true );
				SetShineVisible( true );

				SetDoneMarkerToCheckedSprite();
				SetDoneMarkerVisible( true );
			}break;
			}
		}

		get
		{
			return m_state;
		}
	}

	public enum EState
	{
		NONE = -1,
		NEW = 0,
		IN_PROGRESS = 1,
		COMPLETED = 2,
	}

	private EState m_state = EState.NONE;

	#region BUBBLE

	/// <summary>
	/// Kept behind the QuestBubbleAllowed property; nothing shown here reads it.
	/// </summary>
	private bool m_QuestBubbleAllowed = false;

	public void SetBubble( string _Text )
	{
		if ( string.IsNullOrEmpty( _Text ) )
		{
			SetBubbleActive( false );
		}
		else
		{
			// SetBubbleText returns false when the text is unchanged, so repeating the same text
			// does not re-run SetBubbleActive.
			if ( SetBubbleText( _Text ) )
			{
				SetBubbleActive( true );
			}
		}
	}

	private bool SetBubbleText( string _BubbleText )
	{
		if ( m_TBBubble.Text != _BubbleText )
		{
			m_TBBubble.Text = _BubbleText;

			// Set Dimensions
			Vector2 textDimensions = m_TBBubble.GetTextDimensions();
			
			// Example: text 100x20 plus margins 50x37 gives 150x57, which the minimum lifts to
			// 150x60.
			Vector2 minBackgroundDimensions = new Vector2( 50, 60 );
			Vector2 margins = new Vector2( 25 + 25, 18 + 19 );
			
			Vector2 dimensions = new Vector2( 
			  Mathf.Max( textDimensions.x + margins.x, minBackgroundDimensions.x ),
			  Mathf.Max( textDimensions.y + margins.y, minBackgroundDimensions.y )
			);

			m_Bubble.SetDimensions( dimensions );

			return true;
		}

		return false;
	}

	/// <summary>
	/// The force flag is a second switch that must be on for the bubble to show. The saved flag
	/// holds the last request made without force.
	/// </summary>
	bool m_bBubbleForceActive = false;
	bool m_bSavedBubbleActive = false;

	public void SetBubbleActiveForce( bool _active )
	{
		m_bBubbleForceActive = _active;

		// Turning force off always hides the bubble. Turning it on shows the bubble only if the
		// last normal request was to show it.
		if ( _active == false || m_bSavedBubbleActive == true )
		{
			SetBubbleActive( _active, true );
		}
	}

	public void SetBubbleActive( bool _active )
	{
		SetBubbleActive( _active, false );

	}

	public void SetBubbleActive( bool _active, bool _force )
	{
		if ( !_force )
		{
			// Only normal calls update the saved request; forced calls leave it alone.
			m_bSavedBubbleActive = _active;
		}

		if ( _active )
		{
			// A show request returns early, changing nothing, unless the force flag is also on.
			if ( m_bBubbleForceActive != _active )
			{
				return;
			}
		}

		// Empty or missing text always hides the bubble, whatever was requested.
		if ( m_TBBubble == null || string.IsNullOrEmpty( m_TBBubble.Text ) )
		{
			_active = false;
		}

		if ( m_Bubble.RenderActive != _active )
		{
			m_Bubble.RenderActive = _active;
			m_Bubble.Enabled = _active;
		}
	}

	public CGuiElement GetBubbleObj()
	{
		return m_Bubble;
	}

	#endregion

	#region OVERRIDES FROM CGuiElement 

	public override void ScreenUpdate()
	{
		base.ScreenUpdate();

		// Checked every frame, so COMPLETED is re-applied each frame while the reward stays
		// collectable.
		if( m_Quest.RewardCollectable )
		{
			state = CQuestButton.EState.COMPLETED;
		}

		if ( m_state == CQuestButton.EState.IN_PROGRESS )
		{
			SRDateTime now = SRDateTime.Now();

			// Example: with the last refresh at 10.0 s, a frame at 11.5 s refreshes, but one at
			// 11.0 s does not, since the check is strictly greater than 1.
			if ( (now - m_LastUpdate).SecondsTotal > 1 )
			{
				m_LastUpdate = now;

				string currentStateText = null;
				string[] stateTexts = m_Quest.GetStateTexts();
				bool[] states = m_Quest.GetStates();

				// Find the first false descibtion.
				int firstStateIdx = -1;
				// Example: states [true, false, false] picks text index 1. If all are true, the
				// text stays null and the bubble hides.
				for ( int i = 0; i < states.Length; ++i )
				{
					if ( !states[i] )
					{
						firstStateIdx = i;
						break;
					}
				}

				if ( firstStateIdx >= 0 )
				{
					currentStateText = stateTexts[firstStateIdx];
				}

				SetBubble( currentStateText );
			}
		}
	}


	#endregion
}
