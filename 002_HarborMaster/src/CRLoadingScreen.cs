/*
 * Full-screen loading logic that fills a progress bar toward a target set by other code and
 * publishes itself through a static reference while it runs. Each update raises progress by
 * unscaled delta time until it reaches targetProgress, and the bar's x scale follows progress
 * within a fixed range. Show and Hide toggle rendering of the first screen as well as whether the
 * bar updates.
 */
using UnityEngine;

public class CRLoadingScreen : CGuiLogicBase
{
    //-------------------------------------------------
    public static CRLoadingScreen currentInstance = null;
    //-------------------------------------------------
    public bool enabled
    {
        get
        {
            return m_bEnabled;
        }
    }

    public float targetProgress
    {
        get
        {
            return m_fTargetProgress;
        }

        set
        {
            m_fTargetProgress = value;
        }
    }

    public float progress
    {
        get
        {
            return m_fProgress;
        }

        set
        {
            m_fProgress = value;
        }
    }
    //-------------------------------------------------
    private CGuiImageSliced m_spriteProgressBarBG = null;
    private CGuiImageSliced m_spriteProgressBar = null;
    //-------------------------------------------------
    private bool m_bEnabled;
    private float m_fProgress;
    private float m_fTargetProgress;
    //-------------------------------------------------

    public CRLoadingScreen() {
        IsPopup = false;
        Scene = "LoadingScreen";
        m_bEnabled = true;
        // With a target of 1, progress climbs from 0 to 1 in about one second of real time.
        m_fTargetProgress = 1.0f;
    }

    public void Show() {
        GuiScreens[ 0 ].RenderActive( true );
        m_bEnabled = true;
    }

    public void Hide() {
        GuiScreens[ 0 ].RenderActive( false );
        m_bEnabled = false;
    }

    /// <summary>
    /// This works only after OnStart, because the bar elements are null until then.
    /// </summary>
    public void SetLoadingBarVisible( bool _bVisible ) {
        m_spriteProgressBarBG.RenderActive = _bVisible;
        m_spriteProgressBar.RenderActive = _bVisible;
    }
    public override void OnStart() {
        base.OnStart();

        m_spriteProgressBarBG = FindElement("ProgressBarBG") as CGuiImageSliced;
        m_spriteProgressBar = FindElement("ProgressBar") as CGuiImageSliced;

        currentInstance = this;
    }

    public override void OnEnd() {
        base.OnEnd();

        currentInstance = null;
    }

    public override void OnUpdate() {
        base.OnUpdate();

        if ( m_bEnabled ) {
            updateProgressBar();
        }
    }

    private void updateProgressBar() {
        if (m_fProgress < m_fTargetProgress) {
            // For example, target 1, progress 0.9 and delta 0.2 give 1.1, which is cut back to 1.
            m_fProgress += CUtils.DeltaTimeUnaffected;

            if (m_fProgress > m_fTargetProgress) {
                m_fProgress = m_fTargetProgress;
            }
        }

        // Progress 0.5 gives 6.976745, progress 0 is raised to the 0.9302326 floor, and any
        // progress above 1 is capped at 13.95349.
        float newScaleX = Mathf.Clamp(
                m_fProgress * 13.95349f,
                0.9302326f,
                13.95349f
        );

        m_spriteProgressBar.SlicedSprite.scale = new Vector3(
                newScaleX,
                m_spriteProgressBar.SlicedSprite.scale.y,
                0f);
    }

}
