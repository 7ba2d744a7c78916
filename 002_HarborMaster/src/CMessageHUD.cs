/*
 * Shows one line of HUD text at a time for 3 seconds, with later messages waiting in a first-in,
 * first-out queue. DisplayMessage either shows the text at once or queues it. OnUpdate counts the
 * display timer down, hides the box, and starts a 1-second pause if messages are waiting. When the
 * pause runs out, DisplayNextText takes the next entry and passes it back through DisplayMessage.
 * Each frame counts down only one of the two timers, and the display timer goes first.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

public class CMessageHUD : CGuiLogicBase
{
	/// <summary>
	/// Set by the constructor and cleared in OnEnd, so it is null whenever no HUD logic is running.
	/// </summary>
	public static CMessageHUD currentInstance;
	private CGuiTextBox m_tbMessage;
	private float m_messageDisplayTimer;
	private float m_pauseTimer;
	private Queue<CMessageHUDObject> m_queue;
	
	public CMessageHUD()
	{
		Scene = "MessageHUD";
		currentInstance = this;
		IsPopup = false; // overwrite base default value
		m_queue = new Queue<CMessageHUDObject>();
	}
	
	public override void OnStart()
	{
		base.OnStart();
		
		m_tbMessage = FindElement("TB_Message") as CGuiTextBox;
		
		CDralaviaDebug.Assert(m_tbMessage != null);
		m_tbMessage.RenderActive = false;
		m_tbMessage.Enabled = false;
		StartPauseTimer();
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
		currentInstance = null;
	}
	
	public void DisplayMessage(string _message, MessageHUDBehaviour _type)
	{
		DisplayMessage(_message, _type, null);
	}
	
	public void DisplayMessage(string _message, MessageHUDBehaviour _type, string _audioName)
	{
		// Before OnStart every message is queued, whatever its behaviour. After that, a QUEUED
		// message waits only while text is shown or a pause is running. Any other behaviour
		// replaces the current text and restarts the 3-second timer without touching the queue.
		if (m_bStarted == false || (_type == MessageHUDBehaviour.QUEUED && (m_messageDisplayTimer > 0f || m_pauseTimer > 0f)))
		{
			CMessageHUDObject messagaeObject = new CMessageHUDObject();
			messagaeObject.Message = _message;
			messagaeObject.AudioName = _audioName;
			messagaeObject.Behaviour = _type;
			m_queue.Enqueue(messagaeObject);
			return;
		}
		
		m_tbMessage.Text = _message;
		
		m_tbMessage.RenderActive = true;
		m_tbMessage.Enabled = true;
		m_messageDisplayTimer = 3f;

        	if (CAudioManager.Instance != null &&
            	_audioName != null &&
            	_audioName != string.Empty)
        	{
            		CAudioManager.Instance.Play(_audioName, PlayType.Once);
        	}

		CDralaviaDebug.Log("DisplayMessage: " + _message);
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if (m_messageDisplayTimer > 0f)
		{
			// Example: with 0.02 s left and a 0.033 s frame, the timer drops to -0.013, so the box
			// hides on that frame.
			m_messageDisplayTimer -= CUtils.DeltaTime;
			if (m_messageDisplayTimer <= 0f)
			{
				m_tbMessage.RenderActive = false;
				m_tbMessage.Enabled = false;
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
		// Also called from OnStart, so messages queued before start are shown after this pause.
		if (m_queue.Count > 0)
		{
			m_pauseTimer = 1f;
			CDralaviaDebug.Log("StartPauseTimer");
		}
	}
	
	protected void DisplayNextText()
	{
		CDralaviaDebug.Log("DisplayNextText");
		// The queue holds at least one entry here, because the pause only starts when Count > 0
		// and only this method dequeues. Both timers are expired at this point, so DisplayMessage
		// shows the entry instead of queuing it again.
		CMessageHUDObject messagaeObject = m_queue.Dequeue();
		DisplayMessage(messagaeObject.Message, messagaeObject.Behaviour, messagaeObject.AudioName);
	}
}
