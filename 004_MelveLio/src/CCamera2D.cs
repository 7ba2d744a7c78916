/*
 * Drives one orthographic Unity camera as a lazily created singleton that scrolls and zooms inside
 * a rectangular arena, with an isometric variant that rotates scroll deltas. Activate stores the
 * arena centre and size, derives the zoom range from them, and snaps size and position to start
 * values. Each frame Update turns input into new target values through Zoom and Scrolling, then
 * copies any target that differs from the live camera onto it. Position targets are clamped to
 * limits derived from the arena and the camera's current orthographic size, so limits must be
 * recalculated whenever size or arena change.
 */
using System;
using UnityEngine;

#region CCamera2D

/// <summary>
/// MonoBehaviour attached to the main camera's GameObject by the Instance getter; the Unity camera
/// itself is held in a static field shared with derived classes.
/// </summary>
public class CCamera2D : MonoBehaviour
{
    /// <summary>
    /// Lazily filled by Instance; derived classes keep their own separate singleton field.
    /// </summary>
    private static CCamera2D m_instance;
    /// <summary>
    /// Set by InitCamera and read by almost every method; methods guard against null only in some
    /// places.
    /// </summary>
    protected static Camera m_instanceUnityCamera;

    #region Properties

    /// <summary>
    /// Optional callbacks: OnScroll fires from CalcScrollingCameraPosition, OnZoom from Zoom after
    /// a new size target is set.
    /// </summary>
    private CDralaviaGenericDelegate<Action> m_OnScroll;
    private CDralaviaGenericDelegate<Action> m_OnZoom;

    /// <summary>
    /// Vertical maps the 2D y axis to world y; Horizontal maps it to world z and pins world y to
    /// m_fPositionDim3_Y.
    /// </summary>
    protected CameraType m_CameraType;
    protected bool m_bActivated;
    /// <summary>
    /// Arena centre and absolute size, both written by Activate and SetCameraBounds.
    /// </summary>
    protected Vector2 m_vArenaPos;
    protected Vector2 m_vArenaSize;

    // target for camera for position elastic scrolling
    protected Vector2 m_vPositionTargetValue; // center of the screen
    // elastic camera position borders for scrolling
    protected Vector2 m_vPositionLeftBottom;
    /// <summary>
    /// These borders bound the camera centre, not the visible edge, and are filled by
    /// CalcCameraPositionLimits.
    /// </summary>
    protected Vector2 m_vPositionRightTop;

    // taget for camera for elastic zooming
    protected float m_fOrthoSizeTargetValue;
    // elastic camera zoom borders for scrolling
    protected float m_fOrthoSizeMin;
    protected float m_fOrthoSizeMax;

    // if set, the camera is flipped
    protected bool m_bFlippedCamera;

    /// <summary>
    /// These three default to enabled, so Update reacts to input and targets are clamped until
    /// turned off.
    /// </summary>
    protected bool m_bActivatedScrolling = true;
    protected bool m_bActivatedZoom = true;
    protected bool m_bClampCamera = true;

    /// <summary>
    /// Freezing an axis zeroes that component of the scroll delta in Scrolling.
    /// </summary>
    protected bool m_bScrollingFreezeXActive;
    protected bool m_bScrollingFreezeYActive;

    /// <summary>
    /// Defaults to the world XZ plane through the origin; Scrolling casts viewport rays onto it to
    /// turn screen deltas into world deltas.
    /// </summary>
    private Plane m_ScrollingPlane = new Plane(new Vector3(0, 1, 0), Vector3.zero);

    /// <summary>
    /// Left at 0 unless SetManualOrthoSize stores a positive value; only values above 0 can narrow
    /// the computed zoom range.
    /// </summary>
    protected float m_fMinOrthoSizeManual;
    protected float m_fMaxOrthoSizeManual;

    #endregion

    /// <summary>
    /// Static, so changing it (as CCamera2DIsometric.Instance does for Y) affects every instance
    /// and camera type.
    /// </summary>
    protected static float m_fPositionDim3_Z = -500;
    protected static float m_fPositionDim3_Y =  500;


    #region Public

    public Plane ScrollingPlane
    {
        get                     { return m_ScrollingPlane; }
        set                     { this.m_ScrollingPlane = value; }
    }

    /// <summary>
    /// First access creates or reuses Camera.main and adds this component to it; later accesses
    /// return the same component.
    /// </summary>
    public static CCamera2D Instance
    {
        get
        {
            if (m_instance == null)
            {
                InitCamera(out m_instanceUnityCamera);

                m_instance                          = m_instanceUnityCamera.gameObject.AddComponent<CCamera2D>();
            }

            return m_instance;
        }
        //set IS NOT SUPPPORTED
    }

    #endregion //Public

    protected static void InitCamera(out Camera _camera)
    {
        InitCamera(out _camera, 125.0f, new Vector3(0.0f, 0.0f, m_fPositionDim3_Z));
    }

    /// <summary>
    /// Falls back to creating a main camera when none exists, then forces orthographic projection
    /// with the given size; the position argument is not applied here.
    /// </summary>
    protected static void InitCamera(out Camera _camera, float _initOrthoSize, Vector3 _initPosition)
    {
        if (Camera.main == null)
        {
            CUnityUtils.CreateOrthoMainCamera("CCMainCamera", 125.0f, -5.0f);
        }

        _camera                                 = Camera.main;
        _camera.orthographic                    = true;
        _camera.orthographicSize                = _initOrthoSize;

        CDralaviaDebug.Log("create camera 2d", CDralaviaLogType.CCamera);
    }

    #region Properties

    public bool Activated
    {
        get                     { return m_bActivated; }
        set                     { this.m_bActivated = value; }
    }

    public bool ClampCamera
    {
        get                     { return m_bClampCamera; }
        set                     { m_bClampCamera = value; }
    }

    /// <summary>
    /// Live size of the Unity camera, which can lag behind OrthoSizeTargetValue until Update copies
    /// the target over.
    /// </summary>
    public float OrthoSize
    {
        get                     { return m_instanceUnityCamera.orthographicSize; }
    }

    /// <summary>
    /// The setter clamps to the current zoom range but, unlike SetCameraOrthoSize, does not
    /// recalculate or reclamp the position limits.
    /// </summary>
    public float OrthoSizeTargetValue
    {
        get                     { return m_fOrthoSizeTargetValue; }
        set                     { m_fOrthoSizeTargetValue = CUtils.Clamp(value, m_fOrthoSizeMin, m_fOrthoSizeMax); }
    }

    public Vector2 Position
    {
        get
        {
            // Horizontal cameras move in world XZ, so world z is reported as the 2D y value.
            if (m_CameraType == CameraType.Horizontal)
            {
                return new Vector2(transform.localPosition.x, transform.localPosition.z);
            }

            // Implicit Vector3-to-Vector2 conversion keeps x and y and drops z.
            return transform.localPosition;
        }
    }

    public Vector2 PositionTargetValue
    {
        get                     { return m_vPositionTargetValue; }
    }

    public bool FlippedCamera
    {
        get                     { return m_bFlippedCamera; }
        set                     { this.m_bFlippedCamera = value; }
    }

    public bool ScrollingFreezeXActive
    {
        get                     { return m_bScrollingFreezeXActive; }
        set                     { m_bScrollingFreezeXActive = value; }
    }

    public bool ScrollingFreezeYActive
    {
        get                     { return m_bScrollingFreezeYActive; }
        set                     { m_bScrollingFreezeYActive = value; }
    }

    public Vector2 ArenaSize
    {
        get                     { return m_vArenaSize; }
    }

    public Vector2 ArenaPos
    {
        get                     { return m_vArenaPos; }
    }

    public bool ActivatedScrolling
    {
        get                     { return m_bActivatedScrolling; }
        set                     { this.m_bActivatedScrolling = value; }
    }

    public bool ActivatedZoom
    {
        get                     { return m_bActivatedZoom; }
        set                     { this.m_bActivatedZoom = value; }
    }

    public CDralaviaGenericDelegate<Action> OnScroll
    {
        get                     { return m_OnScroll; }
        set                     { this.m_OnScroll = value; }
    }

    public CDralaviaGenericDelegate<Action> OnZoom
    {
        get                     { return m_OnZoom; }
        set                     { this.m_OnZoom = value; }
    }

    #endregion //Properties

    #region Unity 

    /// <summary>
    /// The target starts at the origin, so a later SetCameraPosition(Vector2.zero) hits the early
    /// return and changes nothing.
    /// </summary>
    protected virtual void Awake()
    {
        m_vPositionTargetValue              = new Vector2(0, 0);
    }

    /// <summary>
    /// Zoom and Scrolling run first so the targets they set are applied to the camera in the same
    /// frame; nothing happens until Activate sets m_bActivated.
    /// </summary>
    protected virtual void Update()
    {
        if (m_bActivated)
        {
            if (ActivatedZoom == true)
            {
                Zoom();
            }

            if (ActivatedScrolling == true)
            {
                Scrolling();
            }

            // Size is compared exactly, so any difference is copied at once rather than eased.
            if (IsOrthoSizeAdjusted() == false)
            {
                UpdateAdjustOrthoSize();
            }

            if (IsPositionAdjusted() == false)
            {
                UpdateAdjustPosition();
            }
        }    
    }
        
    /// <summary>
    /// Virtual so subclasses can replace the instant copy of the size target with their own
    /// adjustment.
    /// </summary>
    protected virtual void UpdateAdjustOrthoSize()
    {
        if (m_instanceUnityCamera == null)
        {
            return;
        }

        SetSaveOrthoSize(m_fOrthoSizeTargetValue);
    }

    protected virtual void UpdateAdjustPosition()
    {
        AdjustCameraPosition(PositionTargetValue);
    }

    /// <summary>
    /// Builds the world position from the 2D value: Vertical gives (x, y, -500); Horizontal gives
    /// (x, m_fPositionDim3_Y, y).
    /// </summary>
    protected virtual void AdjustCameraPosition(Vector2 _instantPosition)
    {
        Vector3 newPosition                 = new Vector3(_instantPosition.x, _instantPosition.y, m_fPositionDim3_Z);

        if (m_CameraType == CameraType.Horizontal)
        {
            newPosition.y                   = m_fPositionDim3_Y;
            newPosition.z                   = _instantPosition.y;
        }

        transform.localPosition             = newPosition;
    }

    /// <summary>
    /// Rejects NaN, infinities and sizes outside 1 to 10000 and leaves the camera unchanged; the
    /// target is not altered, so Update retries and logs again every frame until the target
    /// changes.
    /// </summary>
    protected void SetSaveOrthoSize(float _orthoSize)
    {
        if (    float.IsNaN(_orthoSize) 
             || float.IsInfinity(_orthoSize) 
             || float.IsNegativeInfinity(_orthoSize) 
             || float.IsPositiveInfinity(_orthoSize) 
             || _orthoSize == float.NaN 
             || _orthoSize == float.NegativeInfinity 
             || _orthoSize == float.PositiveInfinity  
             || _orthoSize < float.MinValue 
             || _orthoSize > float.MaxValue
             || _orthoSize < 1.0f 
             || _orthoSize > 10000.0f
           )
        {
                CDralaviaDebug.LogError("invalid orthosize", CDralaviaLogType.CCamera);
                CDralaviaDebug.LogError("orthoSize: " + _orthoSize, CDralaviaLogType.CCamera);

                return;
        }

        m_instanceUnityCamera.orthographicSize  = _orthoSize;
    }

    /// <summary>
    /// Matrices are reset before the flip so the x scale of -1 is applied to a fresh projection
    /// once per frame instead of multiplying onto last frame's flipped matrix, which would undo it.
    /// </summary>
    protected virtual void OnPreCull()
    {

        Camera unityCamera                      = GetComponent<Camera>();

        unityCamera.ResetWorldToCameraMatrix();
        unityCamera.ResetProjectionMatrix();

        if (FlippedCamera) 
        {
            unityCamera.projectionMatrix        = unityCamera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
        }
    }

    #endregion //Unity

    #region Activation

    /// <summary>
    /// Convenience overload: not flipped and a fixed culling mask, with the given camera type.
    /// </summary>
    public virtual void Activate(   Vector2 _leftBottomBorderPos, 
                                    Vector2 _rightTopRightPos,
                                    CameraType _cameraType,
                                    float _initOrthoSize 
                                )
    {
        Activate(   _leftBottomBorderPos,
                    _rightTopRightPos,
                    _initOrthoSize,
                    _cameraFlipped:     false,
                    _cullingmask:       17, 
                    _cameraType:        _cameraType
               );
    }

    /// <summary>
    /// Convenience overload that always uses CameraType.Vertical.
    /// </summary>
    public void Activate(   Vector2 _leftBottomBorderPos, 
                            Vector2 _rightTopRightPos,
                            float _initOrthoSize, 
                            bool _cameraFlipped,
                            int _cullingmask
                        )
    {
        Activate(   _leftBottomBorderPos,
                    _rightTopRightPos,
                    _initOrthoSize,
                    _cameraFlipped,
                    _cullingmask,
                    _cameraType:        CameraType.Vertical
               );
    }

    /// <summary>
    /// The zoom range is calculated first, then the size is set instantly, then the position,
    /// because the position limits read the camera's live orthographic size.
    /// </summary>
    public void Activate(   Vector2 _leftBottomBorderPos, 
                            Vector2 _rightTopRightPos,
                            float _initOrthoSize, 
                            bool _cameraFlipped,
                            int _cullingmask,
                            CameraType _cameraType
                        )
    {
        //adjust status data
        Activated                           = true;
        m_CameraType                        = _cameraType;

        //adjust data for new level status
        m_instanceUnityCamera.cullingMask   = _cullingmask;
        // Example: corners (-1000, -500) and (1000, 500) give centre (0, 0) and, below, size
        // (2000, 1000); swapping the corners gives the same size because each axis uses the
        // absolute difference.
        m_vArenaPos                         = (_leftBottomBorderPos + _rightTopRightPos) * 0.5f;

        //set new arena size
        if (_rightTopRightPos.x > _leftBottomBorderPos.x)
        {
            m_vArenaSize.x                  = _rightTopRightPos.x - _leftBottomBorderPos.x;
        }
        else
        {
            m_vArenaSize.x                  = _leftBottomBorderPos.x - _rightTopRightPos.x; 
        }

        if (_rightTopRightPos.y > _leftBottomBorderPos.y)
        {
            m_vArenaSize.y                  = _rightTopRightPos.y - _leftBottomBorderPos.y;
        }
        else
        {
            m_vArenaSize.y                  = _leftBottomBorderPos.y - _rightTopRightPos.y;
        }

        CalcOrthoSizeLimits();

        SetCameraOrthoSize(_initOrthoSize, true);
        // Starts at the arena centre; if that equals the current target (for example the origin
        // right after Awake), SetCameraPosition returns early and Update moves the camera on the
        // next frame instead.
        SetCameraPosition(m_vArenaPos, true);

        m_bFlippedCamera                    = _cameraFlipped;

        CDralaviaDebug.Log("Activate Camera; ArenaPos: " + m_vArenaPos + " ArenaSize: " + m_vArenaSize, CDralaviaLogType.CCamera);
    }

    /// <summary>
    /// Same arena and zoom-range math as Activate, but the current targets and position limits are
    /// left as they are until the next SetCameraPosition or SetCameraOrthoSize call.
    /// </summary>
    public void SetCameraBounds(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos)
    {
        m_vArenaPos                         = (_leftBottomBorderPos + _rightTopRightPos) * 0.5f;

        //set new arena size
        if (_rightTopRightPos.x > _leftBottomBorderPos.x)
        {
            m_vArenaSize.x                  = _rightTopRightPos.x - _leftBottomBorderPos.x;
        }
        else
        {
            m_vArenaSize.x                  = _leftBottomBorderPos.x - _rightTopRightPos.x; 
        }

        if (_rightTopRightPos.y > _leftBottomBorderPos.y)
        {
            m_vArenaSize.y                  = _rightTopRightPos.y - _leftBottomBorderPos.y;
        }
        else
        {
            m_vArenaSize.y                  = _leftBottomBorderPos.y - _rightTopRightPos.y;
        }

        CalcOrthoSizeLimits();
    }

    #endregion

    #region Camera Movement

    public virtual Vector2 SetCameraPosition(Vector2 _position)
    {
        return SetCameraPosition(_position, false);
    }

    /// <summary>
    /// Recalculates the limits from the live size, clamps the requested centre, and with _instant
    /// moves the transform now; otherwise Update moves it once IsPositionAdjusted reports a gap
    /// over 0.05.
    /// </summary>
    public virtual Vector2 SetCameraPosition(Vector2 _position, bool _instant)
    {
        //do nothing, if new target ist same as current target
        if (_position == PositionTargetValue)
        {
            return PositionTargetValue;
        }

        CalcCameraPositionLimits();
        AdjustPositionTargetValue(_position);

        if (_instant == true)
        {
            AdjustCameraPosition(PositionTargetValue);   
        }

        return PositionTargetValue;
    }

    /// <summary>
    /// With clamping off, the target may leave the arena entirely.
    /// </summary>
    protected void AdjustPositionTargetValue(Vector2 _position)
    {
        if (ClampCamera == true)
        {
            m_vPositionTargetValue.x = CUtils.Clamp(_position.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
            m_vPositionTargetValue.y = CUtils.Clamp(_position.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
        }
        else
        {
            m_vPositionTargetValue.x = _position.x;
            m_vPositionTargetValue.y = _position.y;
        }
    }

    /// <summary>
    /// Reclamps the stored target against freshly calculated limits, used after a zoom change.
    /// </summary>
    protected void ClampTargetCameraPosition()
    {
        AdjustPositionTargetValue(PositionTargetValue);
    }

    /// <summary>
    /// Returns a clamped copy and, unlike the overload above, does not touch the stored target.
    /// </summary>
    protected virtual Vector2 ClampTargetCameraPosition(Vector2 _newPosition)
    {
        if (ClampCamera == true)
        {
            _newPosition.x                  = CUtils.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
            _newPosition.y                  = CUtils.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
        }

        return _newPosition;
    }

    /// <summary>
    /// Tolerance of 0.05 world units, while the size check is exact.
    /// </summary>
    public virtual bool IsPositionAdjusted()
    {
        if (Vector2.Distance(Position, PositionTargetValue) > 0.05f)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Camera Zoom

    public virtual float SetCameraOrthoSize(float _orthoSize)
    {
        return SetCameraOrthoSize(_orthoSize, false);
    }

    /// <summary>
    /// The position limits are recalculated from the camera's live size before SetSaveOrthoSize
    /// applies the new size, so with _instant the clamp uses the size from before this call.
    /// </summary>
    public virtual float SetCameraOrthoSize(float _orthoSize, bool _instant)
    {
        if (_orthoSize == m_fOrthoSizeTargetValue)
        {
            return m_fOrthoSizeTargetValue;
        }

        m_fOrthoSizeTargetValue             = CUtils.Clamp(_orthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);

        CalcCameraPositionLimits();
        ClampTargetCameraPosition();

        if (_instant == true)
        {
            SetSaveOrthoSize(m_fOrthoSizeTargetValue);
        }

        return m_fOrthoSizeTargetValue;
    }

    /// <summary>
    /// Without a Unity camera it reports false, but UpdateAdjustOrthoSize then returns without
    /// doing anything.
    /// </summary>
    public virtual bool IsOrthoSizeAdjusted()
    {
        if (m_instanceUnityCamera == null)
        {
            return false;
        }

        if (m_instanceUnityCamera.orthographicSize != OrthoSizeTargetValue)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Arguments of 0 or less keep the previously stored value, and a stored min above the stored
    /// max is lowered to the max before the range is recalculated.
    /// </summary>
    public void SetManualOrthoSize(float _manualMinOrthoSize, float _manualMaxOrthoSize)
    {
        if (_manualMaxOrthoSize > 0.0f)
        {
            m_fMaxOrthoSizeManual = _manualMaxOrthoSize;
        }

        if (_manualMinOrthoSize > 0.0f)
        {
            m_fMinOrthoSizeManual = _manualMinOrthoSize;
        }

        if (m_fMinOrthoSizeManual > m_fMaxOrthoSizeManual)
        {
            m_fMinOrthoSizeManual = m_fMaxOrthoSizeManual;
            CDralaviaDebug.LogWarning("manual ortho size: min size = max size");
        }

        CalcOrthoSizeLimits();
    }

    protected virtual void CalcOrthoSizeLimits()
    {
        CalcOrthoSizeLimits(m_vArenaSize, out m_fOrthoSizeMin, out m_fOrthoSizeMax);
    }

    /// <summary>
    /// Called through the parameterless overload, the out parameters are the fields m_fOrthoSizeMin
    /// and m_fOrthoSizeMax themselves, so the manual checks below that read and write those fields
    /// see the values just written.
    /// </summary>
    protected void CalcOrthoSizeLimits(Vector2 _ArenaSize, out float _minOrthoSize, out float _maxOrthoSize)
    {
        //check wich one has the smallest area left and right or top and bottom
        float leftRightArea =   _ArenaSize.x * 0.5f * (1.0f / CGameGlobals.screenAspectRatio);
        // Max size is the smaller half-extent that still fits the arena. Example: arena 2000x1000
        // at aspect 16/9 gives 1000 / 1.778 = 562.5 horizontally and 500 vertically, so max is
        // 500.
        float upDownArea    =   _ArenaSize.y * 0.5f;

        if (leftRightArea < upDownArea)
        {
            _maxOrthoSize                   = leftRightArea;
        }
        else
        {
            _maxOrthoSize                   = upDownArea;
        }

        _minOrthoSize                       = 100.0f;

        // With manual values at their default 0 this return is skipped, but neither override below
        // applies because both need a value above 0.
        if (m_fMaxOrthoSizeManual < 0.0f && m_fMinOrthoSizeManual < 0.0f)
        {
            return;
        }

        // A manual value replaces a bound only if it lies strictly between the computed min and
        // max, so manual settings can only narrow the range.
        if (m_fMaxOrthoSizeManual > 0.0f && m_fMaxOrthoSizeManual < m_fOrthoSizeMax &&  m_fMaxOrthoSizeManual > m_fOrthoSizeMin)
        {
                m_fOrthoSizeMax             = m_fMaxOrthoSizeManual;
        }

        if (m_fMinOrthoSizeManual > 0.0f && m_fMinOrthoSizeManual < m_fOrthoSizeMax &&  m_fMinOrthoSizeManual > m_fOrthoSizeMin)
        {
            m_fOrthoSizeMin             = m_fMinOrthoSizeManual;
        }
    }

    #endregion //Camera Zoom

    #region Camera Position

    /// <summary>
    /// The visible half-width is orthoSize times the aspect ratio and the half-height is orthoSize,
    /// and the centre may move by what is left of the arena's half-size. Example: arena 2000x1000
    /// at (0, 0), ortho 400, aspect 16/9 gives x in [-288.9, 288.9] and y in [-100, 100].
    /// </summary>
    public void CalcCameraPositionLimits(float _orthoSize, out Vector2 _minPos, out Vector2 _maxPos)
    {
        _maxPos.x                           = m_vArenaSize.x * 0.5f - _orthoSize * CGameGlobals.screenAspectRatio;
        _minPos.x                           = -_maxPos.x;
        _maxPos.y                           = m_vArenaSize.y * 0.5f  - _orthoSize;
        _minPos.y                           = -_maxPos.y;

        _maxPos                             = _maxPos + m_vArenaPos;
        _minPos                             = _minPos + m_vArenaPos;
    }

    protected void CalcCameraPositionLimits()
    {
        if (m_instanceUnityCamera == null)
        {
            CDralaviaDebug.LogError("Unity camera is null", CDralaviaLogType.CCamera);

            return;
        }

        CalcCameraPositionLimits(m_instanceUnityCamera.orthographicSize, out m_vPositionLeftBottom, out m_vPositionRightTop);
    }

    #endregion

    #region Movement Control

    /// <summary>
    /// Positive input zoom shrinks the size, which zooms in. Example: CurrentZoom 2 at size 300
    /// sets a target of 290, which Update applies in the same frame.
    /// </summary>
    protected virtual void Zoom()
    {
        if (CInputManager.Instance == null)
        {
            return;
        }

        if (CInputManager.Instance.ActivatedZoom == true)
        {
            float newZoom                   = CInputManager.Instance.CurrentZoom * 5;
            SetCameraOrthoSize(m_instanceUnityCamera.orthographicSize - newZoom);

            if (m_OnZoom != null)
            {
                m_OnZoom.Invoke();
            }
        }
    }

    /// <summary>
    /// Projects the previous pointer position and that position plus the delta onto the scrolling
    /// plane and uses the world difference as the scroll amount.
    /// </summary>
    protected void Scrolling()
    {
        if (CInputManager.Instance == null)
        {
            return;
        }

        if (CInputManager.Instance.ActivatedScrolling == true)
        {
            Vector2 newScrollDeltaPosition  = CInputManager.Instance.CurrentScrollDeltaPosition;

            //for mouse most of the time no change, but touch 
            Ray ray                         = m_instanceUnityCamera.ViewportPointToRay(CInputManager.Instance.PreMousePosition);
            Ray ray2                        = m_instanceUnityCamera.ViewportPointToRay(CInputManager.Instance.PreMousePosition + newScrollDeltaPosition);
            float intersection              = 0.0f; 

            // The Raycast result is ignored; when a ray runs parallel to the plane, as for a
            // camera looking along z at the default XZ plane, Unity returns a distance of 0, so
            // the points are the ray origins, and their difference is still the world offset of
            // the orthographic view.
            m_ScrollingPlane.Raycast(ray, out intersection);
            Vector3 worldPoint              = ray.GetPoint(intersection);
            m_ScrollingPlane.Raycast(ray2, out intersection);
            Vector3 worldPoint2             = ray2.GetPoint(intersection);

            Vector3 worlDiff                = worldPoint2 - worldPoint;

            newScrollDeltaPosition.x        = worlDiff.x;
            newScrollDeltaPosition.y        = (m_CameraType == CameraType.Vertical) ? worlDiff.y : worlDiff.z;

            if (m_bScrollingFreezeXActive == true)
            {
                newScrollDeltaPosition.x    = 0;
            }

            if (m_bScrollingFreezeYActive == true)
            {
                newScrollDeltaPosition.y    = 0;
            }

            // Both branches call CalcScrollingCameraPosition, so OnScroll fires every frame that
            // input scrolling is active, even with a zero delta; SetCameraPosition then returns
            // early because the target is unchanged.
            if (newScrollDeltaPosition.magnitude > 0.0f)
            {
                CalcScrollingCameraPosition(newScrollDeltaPosition); 
            }
            else
            {
                CalcScrollingCameraPosition(Vector2.zero);
            }
        }
    }

    /// <summary>
    /// The delta is subtracted so the view follows a drag; a flipped camera reverses both
    /// components because its image is mirrored.
    /// </summary>
    protected virtual void CalcScrollingCameraPosition(Vector2 _positionDiff)
    {
        Vector2 newPosition                     = PositionTargetValue;

        if (!FlippedCamera)
        {
            newPosition                         -= _positionDiff;
        }
        else
        {
            newPosition                         += _positionDiff;
        }

        if (m_OnScroll != null)
        {
            m_OnScroll.Invoke();
        }

        SetCameraPosition(newPosition, true);
    }

    #endregion //Movement Control
}

#endregion //CCamera2D

#region CCamera2DIsometric

/// <summary>
/// Isometric variant whose scroll deltas are rotated about z by the Rotation field before being
/// applied.
/// </summary>
public class CCamera2DIsometric : CCamera2DSmooth
{
    private static CCamera2DIsometric   m_instance;

    #region Properties

    protected Vector3 m_vRotation;

    #endregion

    #region Public

    /// <summary>
    /// Keeps its own singleton, separate from the base class field, on the same main camera, and
    /// sets the shared static world Y to 0 after the first positioning call.
    /// </summary>
    public static CCamera2DIsometric Instance
    {
        get
        {
            if (m_instance == null)
            {
                InitCamera(out m_instanceUnityCamera);

                m_instance                      = m_instanceUnityCamera.gameObject.AddComponent<CCamera2DIsometric>();
                m_instance.SetCameraPosition(Vector2.zero);

                m_fPositionDim3_Y               = 0;
            }

            return m_instance;
        }
    }

    public Vector3 Rotation
    {
        get                     { return m_vRotation; }
        set                     { this.m_vRotation = value; }
    }

    #endregion

    #region Unity

    protected override void Awake()
    {
        base.Awake();
    }

    #endregion

    #region Movement Control

    /// <summary>
    /// Example: with Rotation.z of 90, a delta of (1, 0) becomes (0, 1) before the base class
    /// applies it.
    /// </summary>
    protected override void CalcScrollingCameraPosition(Vector2 _positionDiff)
    {
        _positionDiff                       = Quaternion.Euler(0, 0, m_vRotation.z) * _positionDiff; 

        base.CalcScrollingCameraPosition(_positionDiff);
    }

    public Vector2 GetCurrentScrollDeltaWorldPosition()
    {
        if (CInputManager.Instance == null)
        {
            return Vector2.zero;
        }

        // Scales the raw input delta by ortho size / 100. Example: ortho 200 doubles the delta. It
        // uses the size of the shared Unity camera.
        Vector2 newVec                      = CInputManager.Instance.CurrentScrollDeltaPosition * (OrthoSize / 100.0f);
        // Same z rotation as scrolling; at 45 degrees (1, 0) becomes about (0.707, 0.707).
        newVec                              = Quaternion.Euler(0, 0, m_vRotation.z) * newVec;

        return newVec;
    }

    #endregion
}

#endregion
