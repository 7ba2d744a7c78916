using UnityEngine;

public class CInputManager : CDralaviaManagerBase
{
    //---Zoom---
    private static CInputManager ms_Instance;
    public bool bActivatedScrolling;
    private bool m_bInputClickDown;
    private bool m_bInputClick;
    private bool m_bInputClickUp;
    private bool m_bForceClick;
    private bool m_bExclusiveClickOrScrolling;
    private bool m_bEnableZoom;
    private float m_fCurZoom = 0.0f;
    private Vector2 m_vTempRect = Vector2.zero;
    private Vector2 m_vCurFingerDiff = Vector2.zero;
    private Vector2 m_vZoomPoint = Vector2.zero;
    private bool m_bZoomActivated = false;
    private bool m_bEnableScrolling;
    public bool m_bBeginScrolling;
    private Vector2 m_vTmpScrollingDelta = Vector2.zero;
    private bool m_bClickDown;
    private Vector2 m_vCurMousePosition;
    private Vector2 m_vPreMousePosition;
    //---Zoom---

    private CGuiElement m_ScrollGuiElement; //we need the possibility to limited interaction with the GUIelement as long as the player is scrolling
    private Color m_ScrollNotBeginningColorFilter = new Color(1.0f, 1.0f, 1.0f, 0.4f);

    //---Acceleration---
    public bool bActivatedAcceleration;
    private Vector2 m_vCurAccelerationValuePos;
    //---Acceleration---

    private float m_fIneheritableScreenScalingFaktor = 1.0f;

    //---KeyboardInput---
    private string m_sKeyboardInput;
    private static TouchScreenKeyboard m_TouchScreenKeyboard;

    public Vector2 PreMousePosition
    {
        get { return m_vCurMousePosition; }
    }

    // Singleton.
    public static CInputManager Instance
    {
        get { return ms_Instance; }
    }

    public bool EnableZoom
    {
        get { return m_bEnableZoom; }
        set 
        { 
            m_bEnableZoom = value;
            if (!m_bEnableZoom)
            {
                m_bZoomActivated = false;
            }
        }
    }

    public bool EnableScrolling
    {
        get { return m_bEnableScrolling; }
        set 
        {
            m_bEnableScrolling = value;
            if (!m_bEnableScrolling)
            {
                bActivatedScrolling = false;
            }
        }
    }

    public bool ExclusiveClickOrScrolling
    {
        get { return m_bExclusiveClickOrScrolling; }
        set { m_bExclusiveClickOrScrolling = value; }
    }

    public bool ForceClick
    {
        get { return m_bForceClick; }
        set { m_bForceClick = value; }
    }

    public CGuiElement ScrollGuiElement
    {
        get { return m_ScrollGuiElement; }
        set { m_ScrollGuiElement = value; }
    }

    public bool InputClickDown
    {
        get { return m_bInputClickDown; }
    }

    public bool InputClick
    {
        get { return m_bInputClick; }
    }

    public bool InputClickUp
    {
        get { return m_bInputClickUp; }
    }

    public Vector3 InputClickPosition
    {
        get { return Input.mousePosition; }
    }

    // Singleton.
    static CInputManager()
    {
    }

    public static bool IsBackKeyReleased()
    {
        return Input.GetKeyUp(KeyCode.Escape);
    }

    public bool ActivatedZoom
    {
        get { return m_bZoomActivated; }
    }

    public float CurrentZoom
    {
        get { return m_fCurZoom; }
    }

    public Vector2 ZoomPoint
    {
        get { return m_vZoomPoint; }
    }

    public bool ActivatedScrolling
    {
        get { return bActivatedScrolling; }
    }

    public Vector2 CurrentScrollDeltaPosition
    {
        get { return m_vTmpScrollingDelta; }
    }

    public bool ActivatedParallaxEffect
    {
        get { return bActivatedAcceleration; }
    }

    public Vector2 CurrentAcceleration
    {
        get { return m_vCurAccelerationValuePos; }
    }

    public string KeyboardText
    {
        get 
        {
            if (m_TouchScreenKeyboard != null && m_TouchScreenKeyboard.active && TouchScreenKeyboard.visible)
            {
                m_sKeyboardInput = m_TouchScreenKeyboard.text;
            }
            return m_sKeyboardInput; 
        }
        set 
        {
            if (m_TouchScreenKeyboard != null)
            {
                m_TouchScreenKeyboard.text = value;
            }
            m_sKeyboardInput = value; 
        }
    }

    protected override void OnAddManager()
    {
        //---Zoom---
        m_fCurZoom = 0.0f;
        m_vTempRect = Vector2.zero;
        m_vCurFingerDiff = Vector2.zero;
        m_bZoomActivated = false;
        bActivatedScrolling = false;
        m_vTmpScrollingDelta = Vector2.zero;
        m_vCurMousePosition = Vector2.zero;
        m_vPreMousePosition = Vector2.zero;
        //---Zoom---

        //---KeyboardInput---
        m_sKeyboardInput = string.Empty;

        if (Screen.dpi > 0.0f)
        {
            m_fIneheritableScreenScalingFaktor = 72.0f / Screen.dpi;
            CDralaviaDebug.Log("Dpi (standard 72): " + Screen.dpi + " Faktor:" + m_fIneheritableScreenScalingFaktor, CDralaviaLogType.CLogInputManager);
        }
        else
        {
            CDralaviaDebug.Log("Dpi: " + Screen.dpi, CDralaviaLogType.CLogInputManager);
        }

        ms_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        ms_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        bool blockFrameFromInput = CGuiManager.Instance != null && (CGuiManager.Instance.IsAnyButtonOver() || CGuiManager.Instance.IsAnyButtonPressed());
        if (!blockFrameFromInput)
        {
            if (m_bEnableZoom)
            {
                if (!bActivatedScrolling)
                {
                    calcZoom();
                }
            }
            else
            {
                m_bZoomActivated = false;
            }

            if (m_bEnableScrolling && !m_bForceClick)
            {
                if (!m_bZoomActivated)
                {
                    calcScrolling();
                }
            }
            else
            {
                bActivatedScrolling = false;
            }
        }

        bool canClick = (!ExclusiveClickOrScrolling || m_bForceClick || (!m_bZoomActivated && !bActivatedScrolling)) && !blockFrameFromInput;
        if (canClick && Input.GetButtonDown("Fire1"))
        {
            m_bInputClickDown = true;
        }
        else
        {
            m_bInputClickDown = false;
        }

        if (canClick && Input.GetButton("Fire1"))
        {
            m_bInputClick = true;
        }
        else
        {
            m_bInputClick = false;
        }

        if (canClick && Input.GetButtonUp("Fire1"))
        {
            m_bInputClickUp = true;
        }
        else
        {
            m_bInputClickUp = false;
        }
    }

    /// <summary>
    /// Retrieve the input position, so that the input position is a vector with x and y between -0.5..0.5.
    /// So, the input position (0, 0) means the cursor/finger is currently at the screen center. The values increase/decrease
    /// into each direction till the limit 0.5/-0.5.
    /// </summary>
    public Vector2 GetInputPosition()
    {
        Vector2 pos = Vector2.zero;
        Vector3 input = Input.mousePosition;

        pos.x = input.x / (float)Screen.width - 0.5f;
        pos.y = (Input.mousePosition.y / (float)Screen.height) - 0.5f;

        return pos;
    }

    private void calcZoom()
    {
        // Check for two-finger zoom.
        if (Input.touchCount == 2)
        {
            m_bZoomActivated = true;

            // Find the length difference for the two positions the fingers were
            // at previously and currently.
            m_vCurFingerDiff = Input.GetTouch(0).position - Input.GetTouch(1).position;
            m_vTempRect = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);

            m_fCurZoom = ((m_vCurFingerDiff.magnitude - m_vTempRect.magnitude) / 2.0f);

            if (m_fCurZoom != 0.0f)
            {
                m_bZoomActivated = true;
                if (m_vZoomPoint == Vector2.zero)
                {
                    m_vZoomPoint = CUnityUtils.GetInputPosInWorldspace(getAveragePoint(Input.GetTouch(0).position, Input.GetTouch(1).position));
                }
            }
        }
        else
        {//reset
            m_fCurZoom = 0.0f;
            m_vZoomPoint = Vector2.zero;
            m_bZoomActivated = false;
        }
    }

    private Vector2 getAveragePoint(Vector2 _Touch0, Vector2 _Touch1)
    {
        Vector2 length = _Touch1 - _Touch0;

        return _Touch0 + ((length.magnitude * 0.5f) * length.normalized);
    }

    private void calcScrolling()
    {
        if (!m_bEnableScrolling)
        {
            return;
        }

        // Check for single finger click
        if (Input.touchCount == 1)
        {
            bActivatedScrolling = true;
        }
        else
        {
            bActivatedScrolling = false;
            return;
        }

        if (Input.GetButtonDown("Fire1"))
        {
            if (m_ScrollGuiElement == null || isMouseOnScrollGuiElement())
            {
                m_vCurMousePosition = CUnityUtils.GetMousePosNormalized();
                m_bClickDown = true;
                bActivatedScrolling = true;
            }
        }
        if (m_bClickDown && Input.GetButton("Fire1"))
        {
            m_vPreMousePosition = CUnityUtils.GetMousePosNormalized();
            m_vTmpScrollingDelta = ((m_vPreMousePosition - m_vCurMousePosition) * 1.0f);
            m_vCurMousePosition = m_vPreMousePosition;
        }
        else
        {//reset
            bActivatedScrolling = false;
            m_vCurMousePosition = Vector2.zero;
            m_bClickDown = false;
            m_vPreMousePosition = Vector2.zero;
            m_vTmpScrollingDelta = Vector2.zero;
        }

        if (m_ScrollGuiElement != null)
        {
            if (bActivatedScrolling)
            {
                CUnityUtils.SetGameObjectSpritesColor(m_ScrollGuiElement.gameObject, Color.white);
            }
            else
            {
                CUnityUtils.SetGameObjectSpritesColor(m_ScrollGuiElement.gameObject, m_ScrollNotBeginningColorFilter);
            }
        }
    }

    public void SetScrollAreaVisible(bool _visible)
    {
        if (m_ScrollGuiElement != null && m_ScrollGuiElement.RenderActive != _visible)
        {
            m_ScrollGuiElement.RenderActive = _visible;
        }
    }

    private bool isMouseOnScrollGuiElement()
    {
        return isOverScrollGuiElement(GetInputPosition());
    }

    private bool isOverScrollGuiElement(Vector2 _InputPosition)
    {
        if (m_ScrollGuiElement != null)
        {
            if (m_ScrollGuiElement.HitTestSelfAndChilds(Input.mousePosition))
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    private void calcAcceleration()
    {
        //Note:Input.acceleration.(x|y|z)==0 can be the true accelerationvalue and not an instance for deactivated accelerationmeter!!! (e.g. on ipad simulator in unity editor)
        //so we need to check it also on simulator platform too
        if (Input.acceleration.x != 0.0f || Input.acceleration.y != 0.0f)
        {
            Vector2 newPos = Vector2.zero;

            if (Input.acceleration.y > 0.1f || Input.acceleration.y < -0.1f)
            {
                newPos.x = -Input.acceleration.y;
            }
            if (newPos.x != 0.0f || newPos.y != 0.0f)
            {
                m_vCurAccelerationValuePos = newPos * CGameGlobals.InputAccelerationScrollCalcFaktor;
                bActivatedAcceleration = true;
            }
            else
            {
                m_vCurAccelerationValuePos = Vector2.zero;
                bActivatedAcceleration = false;
            }
        }
        else
        {
            m_vCurAccelerationValuePos = Vector2.zero;
            bActivatedAcceleration = false;
        }
    }

    private void calcKeyboardInput()
    {
        string keyString = Input.inputString;

        for (int i = 0; i < keyString.Length; i++)
        {
            char charkey = keyString[i];

            if (charkey == "\b"[0])
            {
                if (m_sKeyboardInput.Length != 0)
                {
                    m_sKeyboardInput = m_sKeyboardInput.Substring(0, m_sKeyboardInput.Length - 1);
                }
            }
            else if ((charkey == "\n"[0]) || (charkey == "\r"[0]))
            {
                continue;
            }
            else
            {
                m_sKeyboardInput += charkey.ToString();
            }
        }
    }

    public void CloseKeyboard()
    {
#if !UNITY_WEBGL
        if (m_TouchScreenKeyboard != null)
        {
            m_TouchScreenKeyboard.active = false;
        }
#endif
    }

    public void StartTextFieldModification(CTextFieldModificationParams _params)
    {
        if (_params.text == null)
        {
            _params.text = string.Empty;
            string msg = "Text must not be null!";
            CDralaviaDebug.LogWarning(msg);
        }

#if !UNITY_WEBGL
        m_TouchScreenKeyboard = TouchScreenKeyboard.Open(_params.text, _params.keyboardType, _params.autocorrection,
                _params.multiline, _params.secure, _params.alert, _params.textPlaceholder);
        m_sKeyboardInput = _params.text;
#endif
    }

    public bool CheckGameObjectClicked(GameObject _object)
    {
        return CheckGameObjectClicked(_object, Camera.mainCamera);
    }

    public bool CheckGameObjectClicked(GameObject _object, Camera _camera)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch curTouch = Input.GetTouch(i);
            bool touched = CUnityUtils.HitTest(_object.transform, curTouch.position, _camera);
            Collider[] objects = _object.GetComponentsInChildren<Collider>();
            if (!touched)
            {
                for (int n = 0; n < objects.Length; ++n)
                {
                    if (CUnityUtils.HitTest(objects[n].transform, curTouch.position, _camera))
                    {
                        touched = true;
                    }
                }
            }
            if (touched && curTouch.phase == TouchPhase.Began && curTouch.tapCount == 1)
            {
                return true;
            }
        }

        return false;
    }
}
