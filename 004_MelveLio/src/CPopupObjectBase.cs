/*
 * Drives a popup's show/hide fade as a state machine. Activate and Deactivate only set the state;
 * Update, given the elapsed time, moves m_fFadeValue between 0 and 1, switches the root element's
 * Enabled and RenderActive, and calls the virtual hooks that subclasses override. Switching to a
 * different target object runs a full fade-out before fading back in.
 */
using UnityEngine;

public class CPopupObjectBase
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
    }

    public EState m_eState = EState.FADED_OUT;
    public float m_fFadeValue = 0.0f;
    public bool m_PlayFadeInSound = true;
    protected CGuiElement m_PopupRoot = null;
    protected object m_TargetObject = null;

    protected CPopupObjectBase (CGuiElement _PopupRoot)
    {
        m_PopupRoot = _PopupRoot;
    }

    public CGuiElement PopupRoot
    {
        get
        {
            return m_PopupRoot;
        }
    }

    public virtual void SetTargetObject (object _Object)
    {
        m_TargetObject = _Object;
    }

    public void Update (float _fTimeElapsed)
    {
        // The fade moves 5 units per unit of elapsed time, so a full 0-to-1 fade takes 0.2 of
        // accumulated time, e.g. four steps of 0.05.
        float fFadeAmount = _fTimeElapsed*5.0f;

        switch (m_eState)
        {
            case EState.FADE_IN_START:
                {
                    // The fade value is not reset here, so a fade-in that interrupts a fade-out
                    // resumes from the current value.
                    OnFadeInStart();
                    m_PopupRoot.Enabled = true;
                    m_PopupRoot.RenderActive = true;
                    m_eState = EState.FADE_IN;
                } 
                break;

            case EState.FADE_IN:
                {
                    m_fFadeValue += fFadeAmount;

                    if (m_fFadeValue >= 1.0f)
                    {
                        m_fFadeValue = 1.0f;

                        m_eState = EState.FADED_IN;
                        
                        OnFadeInEnd();
                    }
                }
                break;

            case EState.FADED_IN:
                {
                    // NOOP
                }
                break;

            case EState.FADE_OUT:
            // REOPEN fades out like FADE_OUT, but it then restarts the fade-in for the new target
            // instead of stopping.
            case EState.REOPEN:
                {
                    m_fFadeValue -= fFadeAmount;

                    if (m_fFadeValue <= 0.0f)
                    {
                        m_fFadeValue = 0.0f;

                        m_PopupRoot.Enabled = false;
                        m_PopupRoot.RenderActive = false;
                        
                        OnFadeOutDone();
                        
                        if (m_eState == EState.REOPEN)
                        {
                            m_eState = EState.FADE_IN_START;
                        }
                        else
                        {
                            m_eState = EState.FADED_OUT;
                        }
                    }
                }
                break;

            case EState.FADED_OUT:
                {
                    // NOOP
                }
                break;
        }

        // This runs in every state, including the idle ones, so subclasses get the current value
        // on each update.
        OnUpdateAnim(m_fFadeValue);
    }

    public void Activate (object _Object)
    {
        // A different target forces REOPEN even from FADED_OUT. The next Update then finds the
        // value already at 0, calls OnFadeOutDone and schedules FADE_IN_START.
        if (m_TargetObject != _Object)
        {
            m_eState = EState.REOPEN;
            OnFadeOutStart();
        }
        
        SetTargetObject (_Object);
        
        // The same target while FADED_IN changes nothing. Any other state, including a fade-out in
        // progress, restarts the fade-in.
        if (m_eState != EState.FADED_IN && m_eState != EState.REOPEN)
        {
            m_eState = EState.FADE_IN_START;
        }
    }

    public void Deactivate
    (
    )
    {
        if (m_eState != EState.FADED_OUT)
        {
            m_eState = EState.FADE_OUT;
            OnFadeOutStart();
        }
    }

    protected virtual void OnUpdateAnim (float _fFadeValue)
    {
        // NOOP
    }

    protected virtual void OnFadeInStart ()
    {
        // NOOP
    }

    protected virtual void OnFadeOutStart ()
    {
        // NOOP
    }

    protected virtual void OnFadeOutDone ()
    {
        // NOOP
    }

    public bool
    IsActive
    ()
    {
        // A popup that is still fading out counts as active until its value reaches 0.
        return (m_eState != EState.FADED_OUT);
    }

    public virtual void CleanUp ()
    {
        // NOOP
    }

    protected virtual void OnFadeInEnd ()
    {
        // NOOP
    }
    
}
