/*
 * Development aid that keeps three on-screen texts alive across scene loads: an optional FPS
 * readout, a static error text and an output text. TextInit builds whichever of them are missing
 * and runs both on add and on every update, so turning EnableFpsText on later creates the FPS box
 * on the next update, before CalcFPS writes to it. GUIActive shows or hides all three together. It
 * must run after TextInit, because it uses the error and output texts without null checks.
 * Instance points to the manager only after this setup and is cleared on removal.
 */
using UnityEngine;

/// <summary>
/// 
/// 개발용 도우미 매니져.
/// 
/// 기획/테스트/개발 단계에서의 작업을 돕기 위한 도우미.
/// </summary>
public class CDevManager : CDralaviaManagerBase
{
    protected bool bGUI = false;

    #region FPS Counter variables
    /// <summary>
    /// Ring buffer of the last 60 frame times: CalcFPS overwrites the slot at iIndex and divides
    /// the frame count by the sum of the slots.
    /// </summary>
    private float[] frames = new float[60];
    protected float FPSTimer = 0f;
    protected GameObject fpsTextObj;
    protected CGuiTextBox fpsText = null;

    protected int fpsCount = 0;
    #endregion
    
    // 상태 메시지.
    protected GameObject errorTextObj;
    /// <summary>
    /// Static, so other code can write status messages without a manager reference; it stays null
    /// until TextInit first runs.
    /// </summary>
    public static GUIText errorText;

    // 출력 메시지 관련 처리.
    protected GameObject outputTextObj;
    protected GUIText outputText;

    #region 출력 메시지 가시화 관련
    /// <summary>
    /// 
    /// 출력 메시지 가시화 관련.
    /// 
    /// 출력 시간을 초기화 시키는 디폴트 값.
    /// </summary>
    protected float        m_fOutputTimerDefaultValue = 10.0f;

    /// <summary>
    /// 
    /// 출력 메시지 가시화 관련.
    /// 
    /// 출력 시간 타이머.
    /// </summary>
    protected float         m_fOutputTimer;
    #endregion

    #region FPS 표시 on/off 관련.
    private int iIndex = 0;
    private bool bEnableFpsText = false;
    
    private static CDevManager m_Instance;
    #endregion

    private string strInfo = string.Empty;
    
    /// <summary>
    /// Extra text printed after the FPS number on every CalcFPS call.
    /// </summary>
    public string InfoText { get { return strInfo; } set { strInfo = value; } }
    public static CDevManager Instance { get { return m_Instance; } }
    
    public bool GUIActive
    {
        get { return bGUI; }
        set
        {
            bGUI = value;

            if(bGUI)
            {
                if (fpsText != null)
                    fpsText.enabled = true;

                errorText.enabled = true;
                outputText.enabled = true;
            }
            else
            {
                if (fpsText != null)
                    fpsText.enabled = false;

                errorText.enabled = false;
                outputText.enabled = false;
            }
        }
    }
    
    public bool EnableFpsText { get { return bEnableFpsText; } set { this.bEnableFpsText = value; } }

    protected override void OnAddManager()
    {
        // TextInit has to come first, because setting GUIActive enables errorText and outputText
        // unconditionally.
        TextInit();
        GUIActive = true;

        m_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;

        base.OnRemoveManager();
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // TextInit runs before CalcFPS so that an FPS box enabled since the last update already
        // exists when CalcFPS writes to it.
        TextInit();
        CalcFPS(aTimeElapsed);

        if (null != CInputManager.Instance)
        {
            if (CInputManager.Instance.ActivatedScrolling)
            {
                // Called on every update while the input manager reports scrolling, not just once
                // when scrolling begins.
                CSceneManager.Instance.StartDeviceQualityTest();
            }
        }
    }

    /// <summary>
    /// 
    /// FPS컨트롤의 레이어를 잡아준다.
    /// </summary>
    public void UpdateFPSTextLayer()
    {
        // There is nothing to move until TextInit has created the FPS box.
        if (fpsTextObj == null)
            return;

        CGuiScreen screen;

        Object[] Screens = Object.FindObjectsOfType(typeof(CGuiScreen));

        // Picks the layer of the enabled GUI camera with the highest depth below 99: with enabled
        // cameras at depths 10, 50 and 99, the screen at 50 wins. If no camera qualifies, layer
        // stays -1 and the object keeps its current layer.
        float maxDepth = -1000f;
        int layer = -1;

        for (int i = 0; i < Screens.Length; ++i)
        {
            screen = Screens[i] as CGuiScreen;

            if (true == screen.GuiCamera.enabled)
            {
                if (screen.GuiCamera.depth > maxDepth && screen.GuiCamera.depth < 99f) // 스크린세이버 없앰으로 이퀄 99로
                {
                    layer = screen.Layer; // 레이어의 뎁스가 아니라 카메라의 뎁스가 우선.
                    maxDepth = screen.GuiCamera.depth;
                }
            }
        }

        if (layer > -1)
            fpsTextObj.layer = layer;
    }

    protected virtual void TextInit()
    {
        // FPS.
        if (fpsTextObj == null)
        {
            // The box is built only while FPS display is enabled; otherwise fpsText stays null,
            // which the GUIActive setter allows for.
            if (bEnableFpsText)
            {
                fpsTextObj = CGuiCreator.CreateGuiTextBox(null);
                fpsText = fpsTextObj.GetComponent<CGuiTextBox>();
                fpsTextObj.AddComponent<CDontDestroyOnLoad>();
                
                fpsText.Text = string.Empty;
                fpsText.transform.position = new Vector3(512f, 384f, 9.99f );

                // 레이어 얄짤 없이 최상단으로 해버림.
                fpsText.gameObject.layer = 16; // DevInspection => DontForgetToDelete 스트링 테이블이 참조하는 레이어

                fpsText.name = "FpsText";

                fpsText.AlignH = CGuiElement.EAlignH.Right;
                fpsText.AlignV = CGuiElement.EAlignV.Top;

                fpsText.Size = new Vector2(500, 100);

                fpsTextObj.AddComponent<CGuiPositionAdjComponent>();
                
                // Right away moves the box from the fixed layer above to the layer of the topmost
                // enabled GUI camera, when one exists.
                UpdateFPSTextLayer();
            }
        }

        // Assigns a font only while the text mesh has none. Until a font asset with a matching
        // name is loaded, the search through all loaded font data repeats on every update; after a
        // match it stops.
        if ((fpsText != null) && (fpsText.m_TextMesh != null) && fpsText.m_TextMesh.font == null && fpsText.gameObject != null && fpsText.gameObject.renderer != null)
        {
            Object[] fontDatas = Resources.FindObjectsOfTypeAll(typeof(tk2dFontData));
            if (fontDatas != null)
            {
                if (fontDatas.Length > 0)
                {
                    foreach (Object fontData_ in fontDatas)
                    {
                        if (fontData_.name.Contains("RionSans"))
                        {
                            tk2dFontData fontData = fontData_ as tk2dFontData;

                            if (fontData == null)
                                CDralaviaDebug.Log("fontData == null");

                            fpsText.m_TextMesh.font = fontData;
                            fpsText.m_TextMesh.scale = new Vector3(0.8f, 1f, 1f);

                            fpsText.gameObject.renderer.material = fontData.material;
                            fpsText.m_TextMesh.anchor = TextAnchor.UpperRight;

                            fpsText.m_TextMesh.Init(true);

                            break;
                        }
                    }
                }
            }
        }

        // 상태 메시지.
        if (errorTextObj == null)
        {
            // Built once. GUIText positions are viewport-relative, so (0.5, 0.5) centres the error
            // text.
            errorTextObj = new GameObject("ErrorText");
            errorText = errorTextObj.AddComponent<GUIText>();
            errorTextObj.AddComponent<CDontDestroyOnLoad>();

            errorText.text = string.Empty;
            errorText.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
        }

        // 출력 메시지.
        if (outputTextObj == null)
        {
            outputTextObj = new GameObject("OutputText");
            outputText = outputTextObj.AddComponent<GUIText>();
            outputTextObj.AddComponent<CDontDestroyOnLoad>();
            
            outputText.text = string.Empty;
            // (0.8, 0.99) places the output text at the top edge of the screen, right of centre.
            outputText.transform.position = new Vector3(0.8f, 0.99f, 0.5f);
        }
    }

    protected virtual void CalcFPS(float aTimeElapsed)
    {
        // Samples only while both the FPS display and the GUI are on; older buffer entries are
        // kept across such pauses.
        if (bEnableFpsText == true && GUIActive == true)
        {
            if (iIndex >= 60)
                iIndex = 0;

            frames[iIndex] = aTimeElapsed;

            float val = 0;

            for (int i = 0; i < 60; i++)
                val += frames[i];

            // Average rate from the summed times: 60 frames of 0.02 each sum to 1.2, giving 50.0.
            // Until all 60 slots are filled, the unused zero slots add nothing, so the sum covers
            // fewer frames and the result reads higher.
            float fFps = 60.0f / val;
            iIndex++;

            fpsText.Text = string.Format("{0:F1} {1}", fFps, strInfo);
        }
    }

    public void ShowOutputText( string _outputText )
    {
        // Restarts the timer at its default (10) and replaces the previous text rather than
        // appending to it. TextInit must have run already, because outputText is used unchecked.
        m_fOutputTimer = m_fOutputTimerDefaultValue;
        outputText.text = _outputText;
    }
}
