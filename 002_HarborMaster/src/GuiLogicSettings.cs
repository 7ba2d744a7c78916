using System;
using UnityEngine;

/// <summary>
/// Handles the Settings dialog. Options: Msc, Sfx, Fcb, Exit.
/// </summary>
internal sealed class GuiLogicSettings: CGuiLogicBase
{
    #region Private Properties
    /// <summary>
    /// Msc CGuiButton reference.
    /// </summary>
    private CGuiButton _Msc;
    /// <summary>
    /// Sfx CGuiButton reference.
    /// </summary>
    private CGuiButton _Sfx;
    /// <summary>
    /// Fcb CGuiButton reference.
    /// </summary>
    private CGuiButton _Fcb;
    /// <summary>
    /// Exit CGuiButton reference.
    /// </summary>
    private CGuiButton _Exit;
    /// <summary>
    /// Array of off/on bitmaps.
    /// </summary>
    private int[] _OffOnBmArray;
    #endregion
    /// <summary>
    /// Class constructor
    /// </summary>
    public GuiLogicSettings()
    {
        Scene = "MenuSettings";
    }

    public override void OnParams( CLogicParams logicParams )
    {
        base.OnParams( logicParams );
    }

    public override void OnStart()
    {
        base.OnStart();

        _Msc = FindElement( "Msc" ) as CGuiButton;
        _Sfx = FindElement( "Sfx" ) as CGuiButton;
        _Fcb = FindElement( "Fcb" ) as CGuiButton;

        // Selected mirrors the stored muted flag, so a selected button means that category is
        // muted when the dialog opens.
        _Msc.Selected = CPreferencesManager.Instance.MusicMuted;
        _Sfx.Selected = CPreferencesManager.Instance.SoundMuted;
    }
    /// <summary>
    /// Per-frame polling.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
    }
    /// <summary>
    /// CGuiButton released event.
    /// </summary>
    /// <param name="button"></param>
    /// <param name="elementName"></param>
    public override void OnGuiButtonReleased( CGuiButton button, string elementName )
    {
        base.OnGuiButtonReleased( button, elementName );
        if (elementName == "BtnMscOnOff")
        {
            // The audio mute and the stored flag are both flipped here, so they only stay in step
            // if they matched beforehand.
            CAudioManager.Instance.ToggleCategoryMute(AudioCategory.eMusic);
            CPreferencesManager.Instance.MusicMuted = !CPreferencesManager.Instance.MusicMuted;
        }
        else if (elementName == "BtnSfxOnOff")
        {
            CAudioManager.Instance.ToggleCategoryMute(AudioCategory.eFx);
            CPreferencesManager.Instance.SoundMuted = !CPreferencesManager.Instance.SoundMuted;                
        }        
        else if( elementName == "BtnFcbOnOff" )
        {
        }
        else if( elementName == "BtnExit" || elementName == "BtnBGClose" )
        {
            // Removing this logic closes the dialog; both the Exit button and the background close
            // area end here.
            CLogicManager.Instance.RemoveLogic( this );
        }
    }
    public override void OnEnd()
    {
        base.OnEnd();
    }
}
