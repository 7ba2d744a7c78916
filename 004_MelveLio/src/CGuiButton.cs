/*
 * Runs a per-frame button state machine in two phases. ScreenUpdate reads the pointer and the
 * "Fire1" button and asks for a next state through StateCall. ScreenPostUpdate then applies that
 * pending state: it plays the press sound, toggles check buttons, raises OnGuiButtonEvent and
 * shows only the state object that matches. Competing requests go through the static
 * HighestPriority and HighestPriorityButton, which all buttons share. A request wins only if the
 * button's priority is above the current highest, and the button it displaces loses its pending
 * state. At Start a group button registers with the nearest CGuiButtonGroup among its ancestors,
 * and swipe tracking can suppress events for touches that move too far.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CGuiButton : CGuiElement
{
	// Status

	public CStateObjects m_StateObjects = new CStateObjects();

	/// <summary>
	/// Custom target scales, indexed by (int)EState, used when m_bUseDefaultScales is false.
	/// ScreenUpdate animates only when this array is non-null, even if the default table is the one
	/// in use.
	/// </summary>
	public Vector3[] m_vStateScales;
	public bool m_bUseStateScales;

	[SerializeField()]
	private CStateObjects.EState m_eState = CStateObjects.EState.STATE_NORMAL;

	/// <summary>
	/// This is the pending state for ScreenPostUpdate to apply; STATE_EOL means nothing is pending.
	/// </summary>
	private CStateObjects.EState m_eNextState = CStateObjects.EState.STATE_EOL;

	/// <summary>
	/// Recomputed in each ScreenUpdate and cleared at the end of ScreenPostUpdate, so it holds only
	/// for the current frame.
	/// </summary>
	private bool m_bMouseOver = false;

	[SerializeField()]
	private bool m_bSelected = false;
	[SerializeField()]
	private bool m_bCheckButton = false;
	[SerializeField()]
	private GameObject m_SelectedObj;

	/// <summary>
	/// A request is accepted only if this is strictly above HighestPriority, so a button left at 0
	/// cannot win while HighestPriority is 0 or more.
	/// </summary>
	[SerializeField()]
	private float m_Priority = 0.0f;

	public bool m_bUseDefaultScales = true;

	/// <summary>
	/// Default scales indexed by (int)EState; the five entries cover state values 0 to 4.
	/// </summary>
	public static Vector3[] s_vStateScales = { 
		Vector3.zero,
		Vector3.one, 
		new Vector3(1.100f, 1.100f, 1.0f), 
		new Vector3(1.15f, 1.150f, 1.0f),
		Vector3.one};

	// Button
	[SerializeField()]
	private bool m_bIsGroupButton = false;

	private object m_UserData;
	
	// SetStateCallback
	private CGuiButtonGroupCallback m_CallbackSelection;
	
	// The button group
	private CGuiButtonGroup m_ButtonGroup;
	
	// SOUND
	static private string m_SfxPressDefault = null;
	
	// General
	static private bool m_bBlockedByOtherButtons = false;
	/// <summary>
	/// These statics are shared by every button and decide which single button's request survives a
	/// frame.
	/// </summary>
	static private float m_HighestPriority = 0.0f;
	static private CGuiButton m_HighestPriorityButton = null;
	
	// State processing
	private float m_fStateAnimProgress = 0.0f;
	private Vector3 m_vOldScale;
	
	// Button identifier
	[SerializeField()]
	private string m_EventIdentifier = string.Empty;

	[SerializeField()]
	private string m_SfxPress = string.Empty;

	// First button release hit, button cannot be pressed until input is released
	private bool m_bFirstButtonReleaseHit = true;

	// Toggle, den der User zugewiesen bekommt, einen globalen Button-Filter zu setzen
	static private IGuiButtonFilter s_ButtonFilter = null;

	/// <summary>
	/// When set, every state request must pass ButtonAllowed; when null, every request is allowed.
	/// </summary>
	public static IGuiButtonFilter ButtonFilter
	{
		get { return s_ButtonFilter;  }
		set { s_ButtonFilter = value; }
	}

	public CStateObjects.EState State
	{
		get { return this.m_eState; }
		set { this.m_eState = value; }
	}

	protected void SetMouseOver(bool _bMouseOver)
	{
		m_bMouseOver = _bMouseOver;
	}

	public bool IsGroupButton
	{
		get { return this.m_bIsGroupButton; }
		set { this.m_bIsGroupButton = value; }
	}

	public CGuiButtonGroupCallback GroupCallback
	{
		get { return this.m_CallbackSelection; }
		set { this.m_CallbackSelection = value; }
	}

	float m_swipeTolerance = 0;
	public float SwipeTolerance
	{
		get { return this.m_swipeTolerance; }
		set { this.m_swipeTolerance = value; }
	}

	public GameObject SelectedObject
	{
		get { return this.m_SelectedObj; }
		set { this.m_SelectedObj = value; }
	}

	public static bool BlockedByOtherButtons
	{
		get { return m_bBlockedByOtherButtons; }
		set { m_bBlockedByOtherButtons = value; }
	}

	public object UserData
	{
		get { return m_UserData; }
		set { m_UserData = value; }
	}

	public string SfxPress
	{
		get { return this.m_SfxPress; }
		set { this.m_SfxPress = value; }
	}

	public bool CheckButton
	{
		get { return this.m_bCheckButton; }
		set { this.m_bCheckButton = value; }
	}

	public static string SfxPressDefault
	{
		get { return m_SfxPressDefault; }
		set { m_SfxPressDefault = value; }
	}

	public CStateObjects.EState NextState
	{
		get { return this.m_eNextState; }
		set { this.m_eNextState = value; }
	}

	public string EventIdentifier
	{
		get { return this.m_EventIdentifier; }
		set { this.m_EventIdentifier = value; }
	}

	/// <summary>
	/// The callback runs on every assignment, including one that does not change the value.
	/// </summary>
	public bool Selected
	{
		get { return this.m_bSelected; }
		set 
		{ 
			this.m_bSelected = value;
			if(m_CallbackSelection != null)
			{
				m_CallbackSelection.OnSelection(this, m_bSelected);
			}
		}
	}

	public float Priority
	{
		get { return this.m_Priority; }
		set { this.m_Priority = value; }
	}

	public static float HighestPriority
	{
		get { return m_HighestPriority; }
		set { m_HighestPriority = value; }
	}

	public static CGuiButton HighestPriorityButton
	{
		get { return m_HighestPriorityButton; }
		set { m_HighestPriorityButton = value; }
	}

	/// <summary>
	/// Node will be initialized
	/// </summary>
	public override void Start()
	{
		// Link this button with parent button group
		this.LinkParentButtonGroup();

		// Clears any pending request and hover left over from before, so the first frame starts
		// clean.
		m_eNextState = CStateObjects.EState.STATE_EOL;
		m_bMouseOver = false;
		Vector3[] states = this.m_bUseDefaultScales ? s_vStateScales : this.m_vStateScales;

		if(this.m_bUseStateScales)
		{
			// Snaps the scale straight to the serialised state's target, so the first animation
			// does not start from the prefab's scale.
			transform.localScale = states[(int)m_eState];
		}

		// This is the starting point for the next scale lerp in StateProcessing.
		m_vOldScale = transform.localScale;
		base.Start();
	}

	/// <summary>
	/// Button will be linked with parent button group.
	/// </summary>
	private void LinkParentButtonGroup()
	{
		if(gameObject.transform.parent != null && this.m_bIsGroupButton)
		{
			GameObject parent = gameObject.transform.parent.gameObject;
			// Depth 1 is the direct parent and each step up adds 1. For example, a group on the
			// grandparent gets depth 2, which the default limit of 5 accepts.
			int depth = 1;
			while(parent != null)
			{
				CGuiButtonGroup btngroup = parent.GetComponent<CGuiButtonGroup>();
				if(btngroup != null)
				{
					// If the nearest group refuses the button, because it is too deep or already
					// registered, the search stops and no higher group is tried.
					if(btngroup.AddButton(this, depth))
					{
						this.m_ButtonGroup = btngroup;
					}

					else
					{
						break;
					}

					// A button serialised as selected makes its group select it, which deselects
					// the group's previous choice.
					if(m_bSelected)
					{
						this.m_ButtonGroup.Select(this);
					}

					break;
				}

				if(parent.transform != null && parent.transform.parent != null)
				{
					parent = parent.transform.parent.gameObject;
				}

				else
				{
					parent = null;
				}

				depth++;
			}
		}
	}

	public override void ScreenUpdate()
	{
		base.ScreenUpdate();

		// Check if button is visible and enabled
		if(!this.IsVisible() || !this.Enabled)
		{
			// A hidden or disabled button neither animates nor handles input this frame.
			return;
		}

		// State animation
		if(this.m_vStateScales != null && this.m_bUseStateScales)
		{
			StateProcessing();
		}

		m_bMouseOver = false;

		CInputManager ip = CInputManager.Instance;

		// The hit test uses Input.mousePosition, and only runs when a CInputManager instance
		// exists.
		if(ip != null)
		{
			if(HitTest(Input.mousePosition))
			{
				if(!CGuiButton.BlockedByOtherButtons)
				{
					m_bMouseOver = true;
				}
			}
		}

		bool bInputDown = Input.GetButton("Fire1");
		// GetButton is true for as long as the button is held; GetButtonDown is true only on the
		// frame the press starts.
		bool bInputDownOnce = Input.GetButtonDown("Fire1");

		// State call
		if(m_eState == CStateObjects.EState.STATE_NORMAL)
		{
			// A pending disabled request blocks the press. The press must also begin over the
			// button, so one started elsewhere and dragged onto it does nothing.
			if(m_eNextState != CStateObjects.EState.STATE_DISABLED)
			{
				if(m_bMouseOver)
				{
					// Pressed down
					if(bInputDownOnce)
					{
						StateCall(CStateObjects.EState.STATE_PRESSED);
					}
				}
			}
		}

		// A button in the over state asks at once to move to pressed.
		if(m_eState == CStateObjects.EState.STATE_OVER)
		{
			StateCall(CStateObjects.EState.STATE_PRESSED);
		}

		if(m_eState == CStateObjects.EState.STATE_PRESSED)
		{
			// Releasing asks to return to normal wherever the pointer is, and ScreenPostUpdate
			// reports that change to normal as an event.
			if(!bInputDown)
			{
				StateCall(CStateObjects.EState.STATE_NORMAL);
			}
		}
	}

	/// <summary>
	/// Records a state request only if it changes the state, is not already pending, passes the
	/// filter and beats the shared priority. Otherwise the request is silently dropped.
	/// </summary>
	void StateCall(CStateObjects.EState _state)
	{
		if(_state != m_eState)
		{
			// same state already called for this button and cannot be changed by any other button (higher priority)
			if(m_eNextState != _state)
			{
				// check button filter
				if(s_ButtonFilter == null ||
				   (s_ButtonFilter != null && s_ButtonFilter.ButtonAllowed(this, _state)))
				{
					if(CGuiButton.HighestPriority < this.m_Priority)
					{
						// replace inactive button
						if(CGuiButton.HighestPriorityButton != null)
						{
							// The displaced button loses its pending state, so it applies nothing
							// in ScreenPostUpdate.
							CGuiButton.HighestPriorityButton.StateCallReset();
						}

						CGuiButton.HighestPriority = this.Priority;
						CGuiButton.HighestPriorityButton = this;

						// Saves the current scale and resets progress so the next scale animation
						// starts from where the button is now.
						m_vOldScale = this.transform.localScale;
						m_eNextState = _state;
						m_fStateAnimProgress = 0.0f;
					}
				}
			}
		}
	}

	void StateCallReset()
	{
		m_eNextState = CStateObjects.EState.STATE_EOL;
	}

	/// <summary>
	/// Post process button
	/// </summary>
	/// <param name="_Parent"></param>
	public override void ScreenPostUpdate(CGuiElement _Parent)
	{
		base.ScreenPostUpdate(_Parent);

		// Check if button is visible and enabled
		if(!this.IsVisible() || !this.Enabled)
		{
			return;
		}

		{
			if(m_eNextState != CStateObjects.EState.STATE_EOL && CGuiButton.HighestPriority > this.Priority)
			{
				if(this.m_SfxPress != null && this.m_SfxPress.Length > 0)
				{
					if(this.m_SfxPress != "#NONE#")
					{
						CAudioManager.Instance.Play(this.m_SfxPress, PlayType.Once);
					}
				}

				else if(m_SfxPressDefault != null && m_SfxPressDefault != string.Empty)
				{
					CAudioManager.Instance.Play(m_SfxPressDefault, PlayType.Once);
				}
			}

			// A pending state is applied only when it differs from the current one.
			if(m_eNextState != CStateObjects.EState.STATE_EOL && m_eState != m_eNextState)
			{
				// Press sound
				if(m_eNextState == CStateObjects.EState.STATE_PRESSED &&
				  m_eState != CStateObjects.EState.STATE_PRESSED)
				{
					if(CAudioManager.Instance != null)
					{
						// A non-empty per-button sound is played unless it is "#NONE#", which
						// silences this button; an empty one falls back to the shared default.
						if(this.m_SfxPress != null && this.m_SfxPress.Length > 0)
						{
							if(this.m_SfxPress != "#NONE#")
							{
								CAudioManager.Instance.Play(this.m_SfxPress, PlayType.Once);
							}
						}

						else
						{
							CAudioManager.Instance.Play(m_SfxPressDefault, PlayType.Once);
						}
					}
				}

				// A check button flips Selected once on each press transition, and the setter
				// notifies the group callback.
				if(this.CheckButton && m_eNextState == CStateObjects.EState.STATE_PRESSED)
				{
					this.Selected = !this.Selected;
				}

				// Callback, no invalid button
				if(m_bFirstButtonReleaseHit == false && !this.SwipeCheck())
				{
					OnGuiButtonEvent(this, m_eNextState, EventIdentifier);
				}

				switch(m_eNextState)
				{
					case CStateObjects.EState.STATE_DISABLED:
					{
						// Button disabled
					}
					break;

					case CStateObjects.EState.STATE_NORMAL:
					{
						// Normal button
					}
					break;

					case CStateObjects.EState.STATE_OVER:
					{
						// Over button
					}
					break;

					case CStateObjects.EState.STATE_PRESSED:
					{
						// Have a button group
						if(this.m_ButtonGroup != null && !this.CheckButton)
						{
							this.m_ButtonGroup.Select(this);
						}
					}
					break;

					case CStateObjects.EState.STATE_ALERT:
					{
						// Alert button
					}
					break;
				}

				// The old scale and progress are reset before the state is committed, so the scale
				// lerp runs from the current scale to the new target.
				m_vOldScale = transform.localScale;
				m_fStateAnimProgress = 0.0f;
				this.m_eState = m_eNextState;
				this.m_eNextState = CStateObjects.EState.STATE_EOL;
			}


			// Hides every state object first, so that at most one is shown afterwards. This relies
			// on the EState values from DISABLED to ALERT being contiguous.
			for(CStateObjects.EState states = CStateObjects.EState.STATE_DISABLED; states <= (CStateObjects.EState.STATE_ALERT); states++)
			{
				if(this.m_StateObjects[states] != null)
				{
					CGuiElement guiElement = this.m_StateObjects[states].GetComponent<CGuiElement>();
					if(guiElement != null)
					{
						guiElement.RenderActive = false;
					}
				}
			}

			// When not selected, the object for the current state is shown and the selected-object
			// overlay is hidden.
			if(!this.m_bSelected)
			{
				for(CStateObjects.EState states = CStateObjects.EState.STATE_DISABLED; states <= (CStateObjects.EState.STATE_ALERT); states++)
				{
					if(this.m_StateObjects[states] != null)
					{
						if(m_eState == states)
						{
							CGuiElement guiElement = this.m_StateObjects[states].GetComponent<CGuiElement>();
							if(guiElement != null)
							{
								guiElement.RenderActive = true;
							}
						}
					}
				}

				if(m_SelectedObj)
				{
					CGuiElement guiElement = m_SelectedObj.GetComponent<CGuiElement>();
					if(guiElement != null)
					{
						guiElement.RenderActive = false;
					}
				}
			}

			else
			{
				// When selected, the selected object is shown, or the pressed-state object if no
				// selected object is set.
				if(m_SelectedObj)
				{
					CGuiElement guiElement = m_SelectedObj.GetComponent<CGuiElement>();
					if(guiElement != null)
					{
						guiElement.RenderActive = true;
					}
				}

				else
				{
					GameObject go = this.m_StateObjects[CStateObjects.EState.STATE_PRESSED];
					if(go != null)
					{
						CGuiElement guiElement = this.m_StateObjects[CStateObjects.EState.STATE_PRESSED].GetComponent<CGuiElement>();
						if(guiElement != null)
						{
							guiElement.RenderActive = true;
						}
					}
				}
			}
		}

		// Reset any button pressed state
		if(CGuiManager.Instance != null)
		{
			// Runs for every visible, enabled button each frame and reports its committed state to
			// the GUI manager.
			CGuiManager.Instance.SetAnyButtonPressed(this.m_eState);
			if(this.m_bMouseOver)
			{
				CGuiManager.Instance.SetAnyButtonOver(true);
			}
		}

		// Reset
		m_bMouseOver = false;

		// End first button release hit, button can be pressed again
		if(m_bFirstButtonReleaseHit)
		{
			// Stays true while "Fire1" is held. Once it is false it is never checked again, so
			// events stay enabled after that.
			m_bFirstButtonReleaseHit = Input.GetButton("Fire1");
		}

		// Runs after the event dispatch, so the swipe check that frame uses movement from earlier
		// frames.
		SwipeUpdate();
	}

	public bool GetMouseOver()
	{
		return this.m_bMouseOver;
	}

	void StateProcessing()
	{
		if(m_eState >= CStateObjects.EState.STATE_DISABLED && m_eState <= CStateObjects.EState.STATE_ALERT)
		{
			Vector3[] states = this.m_bUseDefaultScales ? s_vStateScales : this.m_vStateScales;
			Vector3 toVector = states[(int)m_eState];

			// Clamping before the lerp keeps the target scale once progress passes 1.
			m_fStateAnimProgress = UnityEngine.Mathf.Clamp(m_fStateAnimProgress, 0.0f, 1.0f);

			toVector = Vector3.Lerp(m_vOldScale, toVector, m_fStateAnimProgress);
			// The rate is 10 per time unit. For example, a delta of 0.0167 adds 0.167 per frame,
			// which finishes the animation after 6 frames.
			m_fStateAnimProgress += CUtils.DeltaTimeUnaffected * 10.0f;

			transform.localScale = toVector;
		}
	}

	#region SWIPE
	Vector2 m_lastPosition = new Vector2();
	float m_distance = 0;
	bool m_swipeTouch = false;
	public void SwipeUpdate()
	{
		// A tolerance of 0 or below, such as the -1 set by SetSwipeTolerance(false), turns swipe
		// tracking off.
		if (m_swipeTolerance <= 0) return;

		Vector2 position = new Vector2();
		bool hitDown = false, hitEnd = false, hitUpdate = false;
		// Only the first touch is read; with no touches all three flags stay false and nothing
		// changes.
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			hitDown = touch.phase == TouchPhase.Began;
			hitEnd = touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended;
			hitUpdate = touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;

			position = touch.position;
		}

		if (hitDown && HitTest(position))
		{
			m_swipeTouch = true;
			m_distance = 0;
			m_lastPosition = position;
		}
		else if (m_swipeTouch && hitUpdate && HitTest(position))
		{
			// Adds squared step lengths, so the tolerance is compared with a sum of squares rather
			// than pixels. For example, one 3-pixel move adds 9, which already exceeds the default
			// tolerance of 5. Moves outside the button add nothing but do not end tracking.
			m_distance += (m_lastPosition - position).sqrMagnitude;
			m_lastPosition = position;
		}
		else if (hitEnd)
		{
			// The reset happens after the event check in ScreenPostUpdate, so on the frame a touch
			// ends the accumulated distance still applies.
			m_swipeTouch = false;
			m_distance = 0;
		}
	}

	public bool SwipeCheck()
	{
		if (m_swipeTolerance <= 0) return false;
		if (m_swipeTouch && m_distance > m_swipeTolerance) return true;
		return false;
	}

	public void SetSwipeTolerance(bool _active)
	{
		SetSwipeTolerance(_active, 5.0f);
	}

	public void SetSwipeTolerance(bool _active, float _tolerance)
	{
		if (_active) {
			m_swipeTolerance = _tolerance;
		} else {
			m_swipeTolerance = -1;
		}
	}

	#endregion
}
