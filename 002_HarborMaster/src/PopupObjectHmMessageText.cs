/*
 * Shows a popup whose text box displays the string passed as its target object. The text is
 * written when the fade-in starts, the popup root is scaled by the animation value, and the popup
 * calls Deactivate once more than three seconds of update time have passed since Activate.
 */
using UnityEngine;

internal sealed class PopupObjectHmMessageText: CRPopupObjectBase
{
    private CGuiTextBox _Message;
    /// <summary>
    /// Seconds summed from Update's deltaTime since the last Activate.
    /// </summary>
    private float time;
    
    public PopupObjectHmMessageText( CGuiElement element ): base( element )
    {
        _Message = CUnityUtils.FindScript<CGuiTextBox>( m_PopupRoot.gameObject, "GuiTextBox_Message" );
    }

    public string GetMessage()
    {
        // The as cast yields null when the target object is not a string.
        return m_TargetObject as string;
    }

    public override void SetTargetObject( object targetObject )
    {
        base.SetTargetObject( targetObject );
    }

    protected override void OnUpdateAnim( float scale )
    {
        base.OnUpdateAnim( scale );

        if( m_PopupRoot != null )
            m_PopupRoot.transform.localScale = new Vector3( scale, scale, 1f );
    }

    public override void Activate( object targetObject )
    {
        base.Activate( targetObject );
        // Resetting here makes the three-second timeout count from each activation, not from
        // creation.
        time = 0f;
    }

    public override void Update( float deltaTime )
    {
        base.Update( deltaTime );
        time += deltaTime;

        if(time > 3f)
        {
            Deactivate();
        }

    }

    protected override void OnFadeInStart()
    {
        SetMessage();
    }

    protected override void OnFadeInEnd()
    {
        base.OnFadeInEnd();
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();
    }
    
    /// <summary>
    /// Set message
    /// </summary>
    private void SetMessage()
    {
        _Message.Text = GetMessage();
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }
}
