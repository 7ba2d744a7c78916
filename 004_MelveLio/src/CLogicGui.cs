/*
 * Runs a set of GUI screens for one logic. The list of CGuiScreen objects is driven by the logic's
 * update, post-update and end calls: each non-null screen is updated, and each screen's game
 * object is destroyed on end. Button state changes that arrive through the callback interface
 * become pressed and released hooks for subclasses to override. Element lookups search each
 * screen's hierarchy by name. Screens join the list through AddGuiScreen or PositionScreen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CLogicGui : CLogic, IGuiCallbackReceiver
{
	private List<CGuiScreen>		mGuiScreens = new List<CGuiScreen>();
	
	//----------
	
	public CLogicGui()
	{
		m_bScreenInit = false;
	}
	
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
	}
	
	public override void OnStart()
	{
		base.OnStart();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		// Entries can be null, so each one is checked before it is called.
		foreach(CGuiScreen Screen in mGuiScreens)
		{
			if(Screen != null)
				Screen.ScreenUpdate();
		}
	}

	public override void PostUpdate()
	{
		foreach(CGuiScreen Screen in mGuiScreens)
		{
			if(Screen != null)
				Screen.ScreenPostUpdate();
		}
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
		
		// base.OnEnd runs first, then each screen's game object is destroyed; the list itself
		// keeps its entries.
		foreach(CGuiScreen Screen in GuiScreens)
		{
			if(Screen != null)
			{
				if(Screen.gameObject != null)
					UnityEngine.Object.Destroy(Screen.gameObject);
			}
		}
	}
	
	public virtual void OnGuiEvent(string _EventName, bool _bEventBegin)
	{
		//NOP
	}
	
	public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
	{
		// A press is reported only on the transition into pressed, which relies on _Button.State
		// still holding the previous state when this callback runs; a repeated pressed event does
		// nothing.
		if(_eState == CStateObjects.EState.STATE_PRESSED && _Button.State != CStateObjects.EState.STATE_PRESSED)
		{
			OnGuiButtonPressed(_Button, _EventIdentifier);
		}
		// A release is reported only when the button leaves pressed while the mouse is still over
		// it. Letting go outside the button fires neither hook.
		if(_eState != CStateObjects.EState.STATE_PRESSED && _Button.State == CStateObjects.EState.STATE_PRESSED && _Button.GetMouseOver())
		{
			OnGuiButtonReleased(_Button, _EventIdentifier);
		}
	}
	
	public virtual void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier)
	{
		//NOP
	}
	
	public virtual void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		//NOP
	}
	
	public CGuiElement FindElement(string _ElementName)
	{
		foreach(CGuiScreen Screen in GuiScreens)
		{
			if(Screen != null)
			{
				GameObject GUIObj = CUnityUtils.FindGameObject(Screen.gameObject, _ElementName);
				
				// The search stops at the first screen holding an object with this name, even when
				// that object has no CGuiElement; GetComponent then yields null.
				if (GUIObj != null)
				{
					return GUIObj.GetComponent<CGuiElement>();
				}
			}
		}
		
		return null;
	}
	
	//----------
	
	public CGuiElement FindElement(string _ElementName, bool _bCheck)
	{
		CGuiElement Element = FindElement(_ElementName);
		
		// The assert can fail only when _bCheck is true and no element was found. With _bCheck
		// false, null is returned silently.
		CDralaviaDebug.Assert(!_bCheck || (Element != null), "GameObject '" + _ElementName + "' is missing or is missing a UIBehaviour component!");
		
		return Element;
	}
	
	//----------
	
	public CLASS FindElement<CLASS>(string _ElementName) where CLASS : class
	{
		foreach(CGuiScreen Screen in GuiScreens)
		{
			if(Screen != null)
			{
				GameObject GUIObj = CUnityUtils.FindGameObject(Screen.gameObject, _ElementName);
				
				if (GUIObj != null)
				{
					// The 'as' cast gives null when the found object lacks a component of that
					// type.
					return GUIObj.GetComponent(typeof(CLASS)) as CLASS;
				}
			}
		}
		
		return null;
	}
	
	public CLASS FindElement<CLASS>(string _ElementName, bool _bCheck) where CLASS : class
	{
		CLASS Element = this.FindElement<CLASS>(_ElementName);
		
		CDralaviaDebug.Assert(!_bCheck || (Element != null), "GameObject '" + _ElementName + "' is missing or is missing a component of type " + typeof(CLASS) + "!");
		
		return Element;
	}
	
	//----------
	
	public List<CLASS> FindElements<CLASS>() where CLASS : CGuiElement
	{
		foreach (CGuiScreen Screen in GuiScreens)
		{
			if (Screen != null)
			{
				// Only the first non-null screen is searched, and its result is returned at once.
				// Null is returned when the list holds no non-null screen.
				List<CLASS> FoundScripts = CUnityUtils.FindScripts<CLASS>(Screen.gameObject, null);

				return FoundScripts;
			}
		}
		
		return null;
	}
	
	//----------
	
	public string GuiScene
	{
		get { return Scene; }
		set { Scene = value; }
	}
	
	public List<CGuiScreen> GuiScreens
	{
		get { return mGuiScreens; }
		
		set { mGuiScreens = value; }
	}
	
	//----------
	
	internal void AddGuiScreen(CGuiScreen _Screen)
	{
		// List.Remove drops one null per call and returns false once none remain, so the loop
		// clears every null entry before the add.
		while(GuiScreens.Remove(null))
		{}
		
		GuiScreens.Add(_Screen);
	}
	
	/// <summary>
	/// Places a screen built at runtime (not found through its scene) in this logic, as
	/// CGuiScreen.Start does for a scene's screen: the logic updates it, gets its events and may
	/// be removed once it has it.
	/// </summary>
	public void PositionScreen(CGuiScreen _Screen)
	{
		AddGuiScreen(_Screen);
		_Screen.GuiCallbackReceiver = this;
		m_bScreenInit = true;
	}
	
	//----------
}
