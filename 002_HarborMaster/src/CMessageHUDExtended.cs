/*
 * Shows slide-in banners one at a time for 4 seconds each, queuing later messages the same way
 * CMessageHUD does. There are two layouts: a plain message and an achievement with a headline.
 * DisplayMessage picks the layout from the message type, hides the previous banner, fills in the
 * text and slides the new banner in with HOTween. OnUpdate ends each display by sliding the banner
 * out and, if messages are waiting, starts a 1-second pause; after it, DisplayNextText passes the
 * next queued object back to DisplayMessage. CompleteDelegate hides the banner once the slide-out
 * tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class CMessageHUDExtended : CGuiLogicBase
{
	// some other logics use this functionality of thie GUI, so we are using a static reference to have access from that to this logic
	public static CMessageHUDExtended currentInstance;
	/// <summary>
	/// Wraps one banner layout: its root element and the headline and message text boxes found
	/// beneath it by name. The constructor hides the root, so both layouts start invisible.
	/// </summary>
	public class CMessageGuiElement
	{
		public CGuiElement  m_guiRoot;
		public CGuiTextBox  m_tbHeadline;
		public CGuiTextBox  m_tbMessage;
		
		public CMessageGuiElement(CGuiElement _root)
		{
			m_guiRoot = _root;
			m_tbHeadline = CUnityUtils.FindScript<CGuiTextBox>(m_guiRoot.gameObject, "tbHEADLINE");
			CDralaviaDebug.Assert(m_tbHeadline != null, "m_tbHeadline is null");
			
			m_tbMessage = CUnityUtils.FindScript<CGuiTextBox>(m_guiRoot.gameObject, "TB_Message");
			CDralaviaDebug.Assert(m_tbMessage != null, "m_tbMessage is null");
			
			m_guiRoot.RenderActive = false;
			m_guiRoot.Enabled = false;
		}
	}
	
	private CMessageGuiElement m_AchievementData;
	private CMessageGuiElement m_MessageData;
	
	private CGuiElement m_rootPanel;

	/// <summary>
	/// The banner currently or last shown. It is null until the first display and still points at
	/// the old banner after that banner has slid out.
	/// </summary>
	private CMessageGuiElement m_current;
	private float m_messageDisplayTimer;
	private float m_pauseTimer;
	private Queue<CMessageHUDObject> m_queue;
	
	public CMessageHUDExtended()
	{
		Scene = "MessageHUDExtended";
		currentInstance = this;
		IsPopup = false; // overwrite base default value
		m_queue = new Queue<CMessageHUDObject>();
	}
	
	public override void OnStart()
	{
		base.OnStart();
		m_AchievementData = new CMessageGuiElement(FindElement("AchievementObject"));
		m_MessageData = new CMessageGuiElement(FindElement("MessageObject"));
		
		m_rootPanel = FindElement("MessageAnchor");
		CDralaviaDebug.Assert(m_rootPanel != null);
		
		StartPauseTimer();
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
        	currentInstance = null;
	}
	
	public void DisplayMessage(string _message, MessageHUDBehaviour _behaviour)
	{
		DisplayMessage(_message, _behaviour, null);
	}
	
	public void DisplayMessage(string _message, MessageHUDBehaviour _behaviour, string _audioName)
	{
		// Plain text messages always use the MESSAGE layout with an empty headline. ACHIEVEMENT
		// banners can only be shown through the overload that takes a CMessageHUDObject.
		CMessageHUDObject messageObject = new CMessageHUDObject();
		messageObject.Behaviour = _behaviour;
		messageObject.Type = MessageHUDType.MESSAGE;
		messageObject.Headline = string.Empty;
		messageObject.Message = _message;
		messageObject.AudioName = _audioName;
        	DisplayMessage(messageObject);
		
	}
	
	public void DisplayMessage(CMessageHUDObject _messageData)
	{
		if (m_bStarted == false || (_messageData.Behaviour == MessageHUDBehaviour.QUEUED && (m_messageDisplayTimer > 0f || m_pauseTimer > 0f)))
		{
			m_queue.Enqueue(_messageData);
			return;
		}
        
		
		// An immediate message can arrive while the old banner is still sliding in or out. Killing
		// its tweens stops them where they are before the banner is hidden.
		if (m_current != null)
		{
			HOTween.Kill(m_current.m_guiRoot.transform);
			m_current.m_guiRoot.RenderActive = false;
			m_current.m_guiRoot.Enabled = false;
		}
		
		// An unknown type throws after the previous banner has already been hidden. This leaves
		// m_current on that hidden banner with no display timer running.
		switch(_messageData.Type)
		{
            case MessageHUDType.MESSAGE:
                m_current = m_MessageData;
                break;
            case MessageHUDType.ACHIEVEMENT:
                m_current = m_AchievementData;
                break;
            default:
                throw new GameLogicException("Unhandled message type: " + _messageData.Type);
		}
		
		m_current.m_tbMessage.Text = _messageData.Message;
		m_current.m_tbHeadline.Text = _messageData.Headline;
		
		
		m_current.m_guiRoot.RenderActive = true;
		m_current.m_guiRoot.Enabled = true;
		// Positioning happens after the root is enabled and before the timer is set, so the 0.8 s
		// slide-in counts toward the 4 seconds.
		PlaceMessageUI();
		m_messageDisplayTimer = 4;

        if (CAudioManager.Instance != null && !string.IsNullOrEmpty(_messageData.AudioName))
        {
           CAudioManager.Instance.Play(_messageData.AudioName, PlayType.Once);
        }
        
		CDralaviaDebug.Log("CMessageHUDExtended: DisplayMessage: " + _messageData.Message);
		
	}
	private void PlaceMessageUI()
	{
		// Resets the banner to the anchor every time, undoing the 300-unit offset left by a
		// previous slide-out. HOTween.From then sets x to anchor + 300 and eases back to the
		// anchor over 0.8 s. For example, with the anchor at x = 0 the banner moves from 300 to 0.
		m_current.m_guiRoot.transform.localPosition = m_rootPanel.transform.localPosition;
		
		Vector3 positionTarget = m_current.m_guiRoot.transform.localPosition;
		positionTarget.x = positionTarget.x + 300;
		
		HOTween.From(m_current.m_guiRoot.transform, 0.8f, new TweenParms().Prop("localPosition", new PlugVector3X(positionTarget.x, EaseType.EaseOutBack, false)).Delay(0));
	}
	
	private void BackToPosition()
	{

		// Starts from the current position: with the banner at x = 0 it eases to x = -300 over 0.5
		// s, then CompleteDelegate hides it. The next PlaceMessageUI resets the position.
		Vector3 positionTarget = m_current.m_guiRoot.transform.localPosition;
		positionTarget.x = positionTarget.x - 300;
		
		HOTween.To(m_current.m_guiRoot.transform, 0.5f, new TweenParms().Prop("localPosition", new PlugVector3X(positionTarget.x, EaseType.EaseInBack, false)).Delay(0).OnComplete(CompleteDelegate));
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if (m_messageDisplayTimer > 0f)
		{
			m_messageDisplayTimer -= CUtils.DeltaTime;
			if (m_messageDisplayTimer <= 0f)
			{
				// The 0.5 s slide-out and the 1-second pause run at the same time, so the next
				// queued banner appears about 0.5 s after the old one has left.
				BackToPosition();
				StartPauseTimer();
			}
		}
		else if (m_pauseTimer > 0f)
		{
			m_pauseTimer -= CUtils.DeltaTime;
			if (m_pauseTimer <= 0f)
			{
				DisplayNextText();
			}
		}
	}
	
	protected void StartPauseTimer()
	{
		if (m_queue.Count > 0)
		{
			m_pauseTimer = 1f;
			CDralaviaDebug.Log("StartPauseTimer");
		}
	}
	
	protected void DisplayNextText()
	{
		CDralaviaDebug.Log("DisplayNextText");
		// The queue is non-empty here because the pause only starts when Count > 0. Both timers
		// have expired, so DisplayMessage shows this entry instead of queuing it again.
		CMessageHUDObject messagaeObject = m_queue.Dequeue();
		DisplayMessage(messagaeObject);
	}
	
	void CompleteDelegate()
	{
		// Hides whatever m_current is when the tween ends; showing a new banner kills this tween
		// first, so it cannot hide the new banner.
		m_current.m_guiRoot.RenderActive = false;
		m_current.m_guiRoot.Enabled = false;
	}
}
