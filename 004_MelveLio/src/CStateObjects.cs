/*
 * Serializable set of one GameObject per interaction state, read and written through an indexer
 * keyed by EState. STATE_EOL and any value outside the listed states return null when read and are
 * ignored when written.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CStateObjects
{
	/// <summary>
	/// STATE_EOL has no matching field.
	/// </summary>
	public enum EState
	{
		STATE_DISABLED = 0,
		STATE_NORMAL,
		STATE_OVER,
		STATE_PRESSED,
		STATE_ALERT,
		STATE_EOL
	}
	
	public GameObject m_Disabled;
	public GameObject m_Normal;
	public GameObject m_Over;
	public GameObject m_Pressed;
	public GameObject m_Alert;

	public GameObject this[EState eState]
	{	
		get
		{
			switch(eState)
			{
				case EState.STATE_DISABLED:
					return m_Disabled;
					
				case EState.STATE_NORMAL:
					return m_Normal;
					
				case EState.STATE_OVER:
					return m_Over;
					
				case EState.STATE_PRESSED:
					return m_Pressed;

				case EState.STATE_ALERT:
					return m_Alert;
			}

			return null;
		}
		set
		{
			switch(eState)
			{
				case EState.STATE_DISABLED:
					m_Disabled = value;
					break;
			
				case EState.STATE_NORMAL:
					m_Normal = value;
					break;
					
				case EState.STATE_OVER:
					m_Over = value;
					break;
					
				case EState.STATE_PRESSED:
					m_Pressed = value;
					break;

				case EState.STATE_ALERT:
					m_Alert = value;
					break;
			}
		}
	}
}
