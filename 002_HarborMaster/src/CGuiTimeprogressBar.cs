/*
 * Drives a progress bar with remaining-time text. Start finds the "ProgressBarBG" sprite, its
 * "ProgressBar" child, an optional "BtnRCskip" button and the "RemainingTime" text mesh, then
 * builds a CProgressBarWithBG at zero and clears the text. SetPercentage and SetRemainingTimeText
 * do nothing until Start has set their targets. SetRCButtonVisible can be called before Start: it
 * stores the request, and Start applies it once the button is found.
 */
using MelveLio;
using UnityEngine;
using Random = UnityEngine.Random;

// ===========================================================================
// === CGuiTimeProgressBar                                                 ===
// ===========================================================================

namespace MelveLio
{
[dralaviaCreateWrapper]
public class CGuiTimeProgressBar : CGuiElement
{
	#region _если требуется отображение оставшегося времени - сюда вставляется префаб RemainingTime
    
	tk2dTextMesh m_RemainingTimeText = null;
	
	#endregion
    
	CProgressBarWithBG m_progressBar = null;
	CGuiButton m_rcButton = null;

	/// <summary>
	/// Pending visibility for the skip button. It only changes while the button is not yet found,
	/// and Start applies it. It defaults to visible.
	/// </summary>
	bool m_bRCButtonVisible = true;

	public void Awake()
	{
	}
	
	public override void Start()
	{
		base.Start();
        
        tk2dBaseSprite progressBarBG = CUnityUtils.FindScript<tk2dBaseSprite>(gameObject,"ProgressBarBG");
        
        CDralaviaDebug.Assert(progressBarBG != null);
        
        tk2dSprite progressBar = CUnityUtils.FindScript<tk2dSprite>(progressBarBG.gameObject,"ProgressBar");
        
        CDralaviaDebug.Assert(progressBar != null);
        
        // RC Button
        m_rcButton = CUnityUtils.FindScript<CGuiButton>(gameObject, "BtnRCskip");
        
        // Applies any visibility requested before Start. A missing button is allowed; the request
        // then just stays stored.
        if( m_rcButton != null )
        	SetRCButtonVisible(m_bRCButtonVisible);
        
		m_progressBar = new CProgressBarWithBG ();
		m_progressBar.Init( progressBarBG, progressBar, false, EUVMode.VERTICAL_STRETCH, EVertMode.HORIZONTAL_STRETCH );
        
		// The bar starts empty until the first SetPercentage call.
		m_progressBar.SetValueNormalized (0.0f);
		
				
		// ===
		// Init remaining-time-text
		
		m_RemainingTimeText = CUnityUtils.FindScript<tk2dTextMesh>(progressBarBG.gameObject, "RemainingTime");

		CDralaviaDebug.Assert(m_RemainingTimeText != null);
		
		m_RemainingTimeText.renderer.enabled = true;

		// The text is cleared and committed so the mesh shows nothing until SetRemainingTimeText
		// supplies a time.
		m_RemainingTimeText.text = string.Empty;
		m_RemainingTimeText.Commit();
	}
    
    public void SetRCButtonVisible ( bool _visible )
    {
        if( m_rcButton == null )
        {
            m_bRCButtonVisible = _visible;
        }
        else
        {
            m_rcButton.Enabled = _visible;
            m_rcButton.RenderActive = _visible;
            
            if( _visible )
            {
                // When shown, the button's local y is reset to 0; its x and z are kept.
                Vector3 bla = m_rcButton.transform.localPosition;
                bla.y = 0.0f;
                
            	m_rcButton.transform.localPosition = bla;
            }
        }
    }

	public void SetPercentage( float aPercentage )
	{
		// Calls made before Start are dropped, not queued. The value is normalized, so 0.5 shows a
		// half-filled bar.
		if(m_progressBar == null) return;
		
		m_progressBar.SetValueNormalized(aPercentage);
	}

	public void SetRemainingTimeText(SRTimeSpan aRemainingTime)
	{
		if(m_RemainingTimeText == null) return;
		
		m_RemainingTimeText.text = aRemainingTime.GetTimeString();
		m_RemainingTimeText.Commit();
	}

}

}
