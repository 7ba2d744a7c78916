/*
 * Shows an error message as an overlay logic that halts the command queue until it is dismissed.
 * CLogicShowErrorParams supplies the text, and whether the error is fatal, through OnParams.
 * OnLoad then blocks CLogicManager so processed commands are dropped, and OnStart builds a GUI
 * screen with camera depth 100 and a text box. OnUpdate keeps trying to set up the font until the
 * text mesh exists. A fresh press of Fire1 after a release either unblocks the manager and queues
 * this logic's removal or, for a fatal error, quits the application.
 */
using System;

using UnityEngine;

public class CLogicShowError : CLogicGui
{
    #region Private constants

    #endregion

    #region Private members

    CGuiScreen                      itsGuiScreen;
    GameObject                      itsInstance;
    GameObject                      itsGuiTextObj;
    CGuiTextBox                     textBox;
    int                             layer = 0;
    string                          itsErrorMessageText = string.Empty;
    bool                            itsFatalInfo = false;
    #endregion

    #region Public members

    /// <summary>
    /// Shared by all instances; when empty, the first loaded tk2d font is used.
    /// </summary>
    static string                   itsFontName = string.Empty;
    public static string            FontName
    {
        get
        {
            return itsFontName;
        }
        set
        {
            itsFontName = value;
        }
    }
   
    #endregion

    #region Constructor / Destructor
    public CLogicShowError()
    {
    }
    #endregion

    #region Properties

    #endregion

    #region Public methods

    public override void OnParams( CLogicParams _Params )
    {
        CLogicShowErrorParams parameter = _Params as CLogicShowErrorParams;
        if( parameter != null )
        {
            itsErrorMessageText = parameter.m_ErrorMessage;
            itsFatalInfo = parameter.m_bFatal;
        }
    }
    
    public override void OnLoad()
    {
        base.OnLoad();
        // From here on CLogicManager drops every command it processes, including ones later in the
        // same batch, until OnUpdate unblocks it.
        CLogicManager.Instance.BlockManager( true );
    }

    public override void OnStart()
    {
        itsInstance = CGuiCreator.CreateGuiScreen( null );
        itsGuiScreen = itsInstance.GetComponent<CGuiScreen>();
        // Depth 100 makes this camera render after cameras with lower depth, so the message is
        // drawn over them.
        itsInstance.camera.depth = 100.0f;

        PositionScreen( itsGuiScreen );
        
        GameObject guiNull = CUnityUtils.FindGameObject( itsInstance, "GuiNull" );

        itsGuiTextObj = CGuiCreator.CreateGuiTextBox( guiNull );
        textBox = itsGuiTextObj.GetComponent<CGuiTextBox>();
        textBox.Size = new Vector2( 1024.0f, 768.0f );

        base.OnStart();
    }

    bool                            textBoxInitialized = false;
    bool                            itsFireReleased = false;

    public override void OnUpdate()
    {
        if( textBox != null )
        {
            if( textBox.m_TextMesh != null )
            {
                // Retried each frame until a font is found and the text mesh exists.
                if ( textBoxInitialized == false )
                {
                    FontSet();
                }
            }
        }

        // Fire1 must be seen released once before a press counts, so a button already held when
        // the error appears does not dismiss it.
        if( Input.GetButton( "Fire1" ) == false )
        {
            itsFireReleased = true;
        }
        else if( itsFireReleased )
        {
            if( itsFatalInfo == false )
            {
                // Unblocking comes first, because a blocked manager would drop the REMOVE queued
                // on the next line.
                CLogicManager.Instance.BlockManager( false );
                CLogicManager.Instance.RemoveLogic( this );
            }
            else
            {
                CUnityUtils.ApplicationQuit();
            }
        }

        base.OnUpdate();
    }


    #endregion
    #region Private methods / Unity callbacks

    /// <summary>
    /// Picks the first loaded tk2dFontData whose name contains FontName and applies the message to
    /// it; nothing happens until at least one such font is loaded.
    /// </summary>
    private void FontSet()
    {
        UnityEngine.Object[] fontarray = Resources.FindObjectsOfTypeAll( typeof( tk2dFontData ) );
        if ( fontarray == null )
        {
            return;
        }
        if ( fontarray.Length <= 0 )
        {
            return;
        }

        layer = itsGuiScreen.Layer;
        itsGuiTextObj.layer = layer;
        itsInstance.camera.clearFlags = CameraClearFlags.SolidColor;
        // Solid blue backdrop at alpha 0.5.
        itsInstance.camera.backgroundColor = new Color( 0.0f, 0.0f, 1.0f, 0.5f );
    
        foreach( UnityEngine.Object font in fontarray )
        {
            if ( font.name.Contains( itsFontName ) || itsFontName == string.Empty )
            {
                tk2dFontData fd = font as tk2dFontData;
                textBox.m_TextMesh.font = fd;
                textBox.m_TextMesh.text = itsErrorMessageText;
                textBox.m_TextMesh.scale = new Vector3( 0.8f, 1.0f, 1.0f );
                itsGuiTextObj.renderer.material = fd.material;
                textBox.m_TextMesh.anchor = TextAnchor.UpperLeft;
                textBox.m_TextMesh.Init( true );
                textBoxInitialized = true;
                if ( KGFDebugGUI.itsInstance != null )
                {
                    // While the logger is visible, CLogicManager.OnUpdateManager returns early,
                    // which pauses every logic including this one.
                    KGFDebugGUI.itsInstance.itsDataModuleGUILogger.itsVisible = true;
                }
                if ( CDralaviaAppInfo.IsInEditor() )
                {
                    // Pauses play mode in the editor so the error can be inspected.
                    Debug.Break();
                }
                break;
            }
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    #endregion
    #region Public Methods

    #endregion

}


public class CLogicShowErrorParams : CLogicParams
{
    #region Nested classes enums delegates

    #endregion

    #region Private constants

    #endregion

    #region Private members

    #endregion

    #region Public members

    public string m_ErrorMessage;
    public bool m_bFatal;

    #endregion

    #region Constructor / Destructor
    /// <summary>
    /// The identifier is always null for error parameters.
    /// </summary>
    public CLogicShowErrorParams( string _ErrorMessage, bool _bFatal ) : base( null )
    {
        m_ErrorMessage = _ErrorMessage;
        m_bFatal = _bFatal;
    }
    #endregion

    #region Properties

    #endregion

    #region Public methods

    #endregion

    #region Private methods / Unity callbacks

    #endregion

    #region Public Methods

    #endregion
}
