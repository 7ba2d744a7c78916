/*
 * Passes GUI and button events up the hierarchy. Each receiver hands an event to its assigned
 * IGuiCallbackReceiver when one is set. Otherwise it hands the event to the CGuiCallbackReceiver
 * on its direct parent, which repeats the same choice. The event is dropped at the first level
 * that has neither an assigned receiver nor a parent with this component.
 */
using UnityEngine;

public class CGuiCallbackReceiver : MonoBehaviour
{
	IGuiCallbackReceiver m_CallbackReceiver = null;

	public virtual void OnGuiEvent(string _EventName, bool _bEventStart)
	{
		if(this.m_CallbackReceiver != null)
		{
			this.m_CallbackReceiver.OnGuiEvent(_EventName, _bEventStart);
		}

		else
		{
			if(gameObject.transform != null && gameObject.transform.parent != null && gameObject.transform.parent.gameObject != null)
			{
				// Only the direct parent is checked, so a parent without this component ends the
				// chain even if a higher ancestor has one.
				CGuiCallbackReceiver callback = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
				if(callback != null)
				{
					callback.OnGuiEvent(_EventName, _bEventStart);
				}
			}
		}
	}

	public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
	{
		if(this.m_CallbackReceiver != null)
		{
			this.m_CallbackReceiver.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
		}

		else
		{
			if(gameObject.transform != null && gameObject.transform.parent != null && gameObject.transform.parent.gameObject != null)
			{
				CGuiCallbackReceiver callback = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
				if(callback != null)
				{
					callback.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
				}
			}
		}
	}

	/// <summary>
	/// Assigning a receiver stops forwarding to the parent for both kinds of event.
	/// </summary>
	public IGuiCallbackReceiver GuiCallbackReceiver
	{
		get { return this.m_CallbackReceiver; }
		set { this.m_CallbackReceiver = value; }
	}
}
