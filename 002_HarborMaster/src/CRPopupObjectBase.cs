/// <summary>
/// Runs a popup's fade-in and fade-out as a state machine that Update advances each frame. Activate
/// and Deactivate only change m_eState and fire hooks. Update moves m_fFadeValue between 0 and 1 by
/// five times the elapsed time, and toggles the root's Enabled and RenderActive at the ends of the
/// fade. Activating for a target other than the current one goes through REOPEN: the popup fades
/// out fully, then fades in again. Subclasses fill in OnInit and the On* hooks, and OnUpdateAnim
/// receives the fade value after each step.
/// </summary>
public class CRPopupObjectBase
{
	public enum EState
	{
		FADE_IN_START = 0,
		FADE_IN,
		FADED_IN,
		FADE_OUT,
		FADED_OUT,
		REOPEN,
		EOL
	};


	/// <summary>
	/// Starts FADED_OUT, so IsActive is false until the first Activate.
	/// </summary>
	public CRPopupObjectBase.EState m_eState = CRPopupObjectBase.EState.FADED_OUT;
	public float m_fFadeValue;
	public bool m_PlayFadeInSound = true;
	protected CGuiElement m_PopupRoot;
	protected object m_TargetObject;

	protected CRPopupObjectBase(CGuiElement _PopupRoot)
	{
		this.m_PopupRoot = _PopupRoot;
		this.OnInit();
		// Both are virtual calls made from the base constructor, so they run before any derived
		// constructor body. The subclass visuals are set to fade 0 and then the root is hidden.
		this.OnUpdateAnim(this.m_fFadeValue);
		this.m_PopupRoot.Enabled = false;
		this.m_PopupRoot.RenderActive = false;
	}

	public CGuiElement PopupRoot
	{
		get
		{
			return this.m_PopupRoot;
		}
	}

	public virtual void SetTargetObject(object _Object)
	{
		this.m_TargetObject = _Object;
	}

	protected virtual void OnInit()
	{
	}

	public virtual void Update(float _fTimeElapsed)
	{
		// For example, 0.02 elapsed moves the fade by 0.1, so a full fade takes 0.2 time units.
		float _fFadeValue = _fTimeElapsed * 5f;
		switch (this.m_eState)
		{
		case CRPopupObjectBase.EState.FADE_IN_START:
			// This state lasts one Update only, and the fade value does not advance in that call.
			this.OnFadeInStart();
			this.m_PopupRoot.Enabled = true;
			this.m_PopupRoot.RenderActive = true;
			this.m_eState = CRPopupObjectBase.EState.FADE_IN;
			this.OnUpdateAnim(this.m_fFadeValue);
			break;
		case CRPopupObjectBase.EState.FADE_IN:
			this.m_fFadeValue += _fFadeValue;
			if (this.m_fFadeValue >= 1f)
			{
				this.m_fFadeValue = 1f;
				this.m_eState = CRPopupObjectBase.EState.FADED_IN;
				this.OnFadeInEnd();
			}
			this.OnUpdateAnim(this.m_fFadeValue);
			break;
		case CRPopupObjectBase.EState.FADE_OUT:
		// REOPEN fades out like FADE_OUT, but on reaching zero it goes to FADE_IN_START instead of
		// FADED_OUT.
		case CRPopupObjectBase.EState.REOPEN:
			this.m_fFadeValue -= _fFadeValue;
			if (this.m_fFadeValue <= 0f)
			{
				this.m_fFadeValue = 0f;
				this.m_PopupRoot.Enabled = false;
				this.m_PopupRoot.RenderActive = false;
				this.OnFadeOutDone();
				if (this.m_eState == CRPopupObjectBase.EState.REOPEN)
				{
					this.m_eState = CRPopupObjectBase.EState.FADE_IN_START;
				}
				else
				{
					this.m_eState = CRPopupObjectBase.EState.FADED_OUT;
				}
			}
			this.OnUpdateAnim(this.m_fFadeValue);
			break;
		}
	}

	public virtual void Activate(object _Object)
	{
		// A target that differs from the stored one forces REOPEN, even when the popup is already
		// faded out at 0. The next Update then hits the zero branch at once and starts fading in.
		if (this.m_TargetObject != _Object)
		{
			this.m_eState = CRPopupObjectBase.EState.REOPEN;
			this.OnFadeOutStart();
		}
		this.SetTargetObject(_Object);
		// If the target is the same while fading out, the state goes straight to FADE_IN_START and
		// the fade climbs again from its current value.
		if (this.m_eState != CRPopupObjectBase.EState.FADED_IN && this.m_eState != CRPopupObjectBase.EState.REOPEN)
		{
			this.m_eState = CRPopupObjectBase.EState.FADE_IN_START;
		}
	}

	public void Deactivate()
	{
		if (this.m_eState != CRPopupObjectBase.EState.FADED_OUT)
		{
			// This also replaces REOPEN, so a pending reopen is dropped.
			this.m_eState = CRPopupObjectBase.EState.FADE_OUT;
			this.OnFadeOutStart();
		}
	}

	protected virtual void OnUpdateAnim(float _fFadeValue)
	{
	}

	protected virtual void OnFadeInStart()
	{
	}

	protected virtual void OnFadeOutStart()
	{
	}

	protected virtual void OnFadeOutDone()
	{
	}

	public bool IsActive()
	{
		return this.m_eState != CRPopupObjectBase.EState.FADED_OUT;
	}

	public virtual void CleanUp()
	{
	}

	protected virtual void OnFadeInEnd()
	{
	}
}
