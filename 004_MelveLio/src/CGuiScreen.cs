using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CGuiScreen : CGuiCallbackReceiver
{
	//////////////////////////////////////////////////////////////////////////
	// EGuiScalingOverrideMode

	public enum EGuiScalingOverrideMode
	{
		NO_OVERRIDE					= -1
	,	SCALE_GUI_ELEMENTS			=  0
	,	DONT_SCALE_GUI_ELEMENT		=  1
	}

	//////////////////////////////////////////////////////////////////////////
	// Variables

	/////////////////////////////////
	// CGuiManager Interface

	/// <summary>
	/// Dralavia Scene in which this GUI screen's elements are present.
	/// </summary>
	[SerializeField]
	private string	m_SceneName						 = null;

	/// <summary>
	/// The Localisation id range. (_iLocaIdRangeBegin<=id<_iLocaIdRangeEnd)
	/// </summary>
	[SerializeField]
	private int		m_iLocaIdRangeBegin				 = 0;

	/// <summary>
	/// The Localisation id range. (_iLocaIdRangeBegin<=id<_iLocaIdRangeEnd)
	/// </summary>
	[SerializeField]
	private int		m_iLocaIdRangeEnd				 = 1000;

	/// I.IGNORE	= -1 Ignore overwrite with value from CGuiManager
	/// I.SCALE		=  0 Scale GUI elements like the screen.
	/// III.NO_SCALE=  1 Do not scale contents.
	[SerializeField]
	public	EGuiScalingOverrideMode overrideGuiScalingMode		 = EGuiScalingOverrideMode.NO_OVERRIDE;

	/// <summary>
	/// Should the screen be already shown when loaded?
	/// </summary>
	[SerializeField]
	private bool	m_bShowImmediate				 = false;

	/// <summary>
	/// Should this screen handle camera sizes?
	/// Should not be changed during runtime!
	/// </summary>
	[SerializeField]
	private bool	m_bDoCamAdjustment				 = false;

	private bool									m_bScreenEnabled				 = true;

	/////////////////////////////////

	private int										m_iLayer						 = 0;
	private int										m_iLayerMask					 = 0;
	
	private bool									m_bObjectStop					 = false;

	private bool									m_bKeepLayerLocked				 = false;

	private Camera									m_zGuiCamera					 = null;

	private List<CGuiElement>						m_aChildren						 = null;

	//////////////////////////////////////////////////////////////////////////
	// Methods

	private void OnLevelWasLoaded(int _iLevel)
	{
		
	}

	private void Awake()
	{
		m_zGuiCamera = gameObject.GetComponent<Camera>();
		
		if (m_zGuiCamera != null)
		{
			if (CLogicManager.Instance != null && Application.isPlaying)
			{
				if (!m_bShowImmediate)
				{
					m_zGuiCamera.enabled = false;
				}
				
				UpdateCameraSize();
			}
		}
	}

	public Vector2 GetGuiScalingFactor()
	{
		if (overrideGuiScalingMode == EGuiScalingOverrideMode.SCALE_GUI_ELEMENTS)
			return new Vector2(1.0f, 1.0f);
		else
			return CGuiManager.Instance.TargetGuiScalingFactor;
	}

	public Vector3 GetCorrectionFactor()
	{
		Vector3 _GuiCorrectionFactor		 = CGuiManager.Instance.BaseCorrectionFactor;

		Vector2 _GuiScalingFactor			 = GetGuiScalingFactor();
		
		_GuiCorrectionFactor.x		*= _GuiScalingFactor.x;
		_GuiCorrectionFactor.y		*= _GuiScalingFactor.x;

		return _GuiCorrectionFactor;
	}

	private void UpdateCameraSize()
	{
		// Do camera adjustment when the observed resolution ratio differs from 4:3
		if(m_bDoCamAdjustment)
		{
			float _fAspectRatio					 = (float)CGuiManager.Instance.ScreenResolution.x / (float)CGuiManager.Instance.ScreenResolution.y;

			if (Mathf.Abs(_fAspectRatio - 1.3333f) > 0.01f)
			{
				// 4.0f * 128.0f -> 512.0f would be the current height if it should ALWAYS be 512px
				m_zGuiCamera.orthographicSize	 = 512.0f / _fAspectRatio;
			}
		}
		else
		{
			//768 heights camera
			m_zGuiCamera.orthographicSize		 = 384.0f * GetGuiScalingFactor().y;
		}
	}

	// Use this for initialization
	private void Start ()
	{
		if(string.IsNullOrEmpty(m_SceneName))
		{
			m_SceneName		 = Application.loadedLevelName;
		}

		if(!m_bObjectStop)
		{
			CLogicManager _GMR	 = CLogicManager.Instance;

			CLogicGui _GLO		 = null;

			if (_GMR != null && m_SceneName != "#NONE#")
			{
				// try to add to specific
				List<CLogicGui> _GLOs = _GMR.GetLogics<CLogicGui>();

				foreach (CLogicGui _zGLO in _GLOs)
				{
					if (_zGLO.Scene == m_SceneName)
					{
						// Skip logics that already hold a screen of this scene
						bool bIsEmptyAlready = false;
						foreach (var zScreen in _zGLO.GuiScreens)
						{
							if (zScreen.m_SceneName == m_SceneName)
                            {
                                bIsEmptyAlready = true;
							}
						}

						if (!bIsEmptyAlready)
						{
							_GLO = _zGLO;
							break;
						}
					}
				}

				// if not found yet, then we might be in loading process, so logic in loading as well as screen in new scene
				if (_GLO == null)
				{
					_GLO = _GMR.GetLogicBySceneName<CLogicGui>(m_SceneName);
				}

				if (_GLO != null)
				{
					_GLO.AddGuiScreen(this);
					GuiCallbackReceiver					 = _GLO;
					_GLO.m_bScreenInit					 = true;
				}
				else
				{
#if UNITY_EDITOR
					if(CDralaviaAppInfo.IsInEditor() && !Application.isPlaying)
					{
						// don't throw if in editor and not playing
					}
					else
#endif
					{
						CDralaviaDebug.LogError("Scene " + m_SceneName + " not found.");
					}
				}
			}
			else
			{
				if (CScreenManager.Instance != null)
				{
					CScreenManager.Instance.AddScreen(this);
				}
			}
		}


		// Get layout layer and set data
		m_iLayer					 = CGlobalsBase.GetAndLockLayoutLayer();
		m_iLayerMask				 = CGlobalsBase.ConvertLayerToMask(m_iLayer);

		SetLayerMask(m_iLayerMask);

		// Get camera
		m_zGuiCamera				 = gameObject.GetComponent<Camera>();

		m_aChildren					 = new List<CGuiElement>();
		
		// Find all elements
		Transform _zGuiTransform		 = gameObject.transform;

		for (int _iIndex = 0; _iIndex < _zGuiTransform.childCount; _iIndex++)
		{
			GameObject _zElement		 = _zGuiTransform.GetChild(_iIndex).gameObject;
			var _zGuiElement			 = _zElement.GetComponent<CGuiElement>();

			if (_zGuiElement != null && _zGuiElement != this)
			{
				m_aChildren.Add(_zGuiElement);
			}
		}

		SetLayerDeep(m_iLayer);

		if (CDevManager.Instance != null)
		{
			CDevManager.Instance.UpdateFPSTextLayer();
		}
	}

	public void OnDisable()
	{
		if (m_iLayer != 0 && !m_bKeepLayerLocked)
		{
			CGlobalsBase.FreeLockedLayoutLayer(m_iLayer);

			if (CDevManager.Instance != null)
			{
				CDevManager.Instance.UpdateFPSTextLayer();
			}
		}
	}

	private void SetLayerMask(int _iLayerMask)
	{
		Camera _zCamera					 = GuiCamera;

		if (_zCamera != null)
		{
			_zCamera.clearFlags			 = CameraClearFlags.Depth;
			_zCamera.cullingMask		 = _iLayerMask;
		}
	}

	private void SetLayerDeep(int _iLayer)
	{
		CGuiElement _zIGui				 = null;

		foreach (CGuiElement _zIGuiObj in m_aChildren)
		{
			_zIGui						 = _zIGuiObj;

			if (_zIGui != null)
			{
				_zIGui.SetLayer(_iLayer);
			}
		}
	}

	#region Editor Methods
#if UNITY_EDITOR
	private void OnDrawGizmosSelected()
	{
		if(CDralaviaAppInfo.IsInEditor() && Camera.current == GuiCamera)
		{
			Gizmos.color				 = Color.cyan;

			Vector3[]	_vCorners		 = new Vector3[4];

			_vCorners[0]				 = new Vector3(-512.0f,  384.0f, 1.0f);
			_vCorners[1]				 = new Vector3( 512.0f,  384.0f, 1.0f);
			_vCorners[2]				 = new Vector3( 512.0f, -384.0f, 1.0f);
			_vCorners[3]				 = new Vector3(-512.0f, -384.0f, 1.0f);

			Gizmos.DrawLine(_vCorners[0], _vCorners[1]);
			Gizmos.DrawLine(_vCorners[1], _vCorners[2]);
			Gizmos.DrawLine(_vCorners[2], _vCorners[3]);
			Gizmos.DrawLine(_vCorners[3], _vCorners[0]);
		}
	}
#endif
	#endregion //Editor Methods

	public void Update()
	{
#if UNITY_EDITOR
		if(CDralaviaAppInfo.IsInEditor() && CLogicManager.Instance == null)
		{
			ScreenUpdate();
			ScreenPostUpdate();
		}
#endif
	}

	public void ScreenUpdate()
	{
		CGuiElement _zIGui				 = null;

		if (m_aChildren != null)
		{
			foreach (CGuiElement _zIGuiObj in m_aChildren)
			{
				_zIGui					 = _zIGuiObj;

				if (_zIGui != null)
				{
					_zIGui.ScreenUpdate();
				}
			}
		}
	}

	public void ScreenPostUpdate()
	{
		CGuiElement _zIGui				 = null;

		if (m_aChildren != null)
		{
			foreach (CGuiElement _zIGuiObj in m_aChildren)
			{
				_zIGui					 = _zIGuiObj;

				if (_zIGui != null)
				{
					_zIGui.ScreenPostUpdate(null);
				}
			}
		}

		// Enable cam after postupdate setup once, to prevent weird screen dups
		if (m_bScreenEnabled)
		{
			// Only Do it, if we didn't already disable before
			if (m_zGuiCamera != null)
			{
				m_zGuiCamera.enabled		 = true;
			}

			m_bScreenEnabled				 = false;
		}
	}
	
	internal void OnResolutionChanged()
	{
		CGuiElement	_zIGui				 = null; 
		
		UpdateCameraSize();

		// Recursive elements update!
		if (m_aChildren != null)
		{
			foreach (CGuiElement _zIGuiObj in m_aChildren)
			{
				_zIGui					 = _zIGuiObj;

				if (_zIGui != null)
				{
					_zIGui.OnResolutionChangedRecursive();
				}
			}
		}
	}
	
	public void Enabled(bool _bEnable)
	{
		
		foreach (CGuiElement _zIGuiObj in m_aChildren)
		{
			CGuiElement _zIGui			 = _zIGuiObj;

			if (_zIGui != null)
			{
				_zIGui.Enabled			 = _bEnable;
			}
		}
	}

	public void RenderActive(bool _bEnable)
	{
		foreach (CGuiElement _zIGuiObj in m_aChildren)
		{
			CGuiElement _zIGui			 = _zIGuiObj;

			if (_zIGui != null)
			{
				_zIGui.RenderActive		 = _bEnable;
			}
		}
	}

	public Vector2 InputPositionToCustomViewPortPosition(Vector3 _inputPosition)
	{
		Vector3 _currentMousePosition	 = _inputPosition;
		Vector2 _viewPortPosition		 = CUnityUtils.InputPositionToCustomViewPortPosition(_currentMousePosition, this.m_zGuiCamera);
	
		return _viewPortPosition;
	}

	public Vector2 WorldspacePositionToCustomViewPortPosition(Vector3 _worldspacePosition)
	{
		Vector3 _currentWorldspacePosition	 = _worldspacePosition;
		Vector2 _viewPortPosition			 = CUnityUtils.WorldspacePositionToCustomViewPortPosition(_currentWorldspacePosition, this.m_zGuiCamera);
	
		return _viewPortPosition;
	}

	public bool KeepLayerLocked
	{
		get { return m_bKeepLayerLocked; }
		set { m_bKeepLayerLocked = value; }
	}
	
	public bool DoCamAdjustment
	{
		get { return m_bDoCamAdjustment; }
		set { m_bDoCamAdjustment = value; }
	}

	public int Layer
	{
		get { return m_iLayer; }
	}

	public int LayerMask
	{
		get { return m_iLayerMask; }
	}

	public string SceneName
	{
		get { return m_SceneName; }
		set { m_SceneName = value; }
	}

	public Camera GuiCamera
	{
		get
		{	
			if(m_zGuiCamera)
			{
				return m_zGuiCamera;
			}
			else
			{
				m_zGuiCamera	 = this.camera;
				return m_zGuiCamera;
			}
		}
	}
	
	public bool ShowImmediate
	{
		get { return m_bShowImmediate; }
		set { m_bShowImmediate = value; }
	}
	
	public int LocaIdRangeBegin
	{
		get { return m_iLocaIdRangeBegin; }
		set { m_iLocaIdRangeBegin = value; }
	}
	public int LocaIdRangeEnd
	{
		get { return m_iLocaIdRangeEnd; }
		set { m_iLocaIdRangeEnd = value; }
	}

	public int LocaIdRangeBeginInt
	{
		get { return m_iLocaIdRangeBegin; }
		set { m_iLocaIdRangeBegin = value; }
	}
	public int LocaIdRangeEndInt
	{
		get { return m_iLocaIdRangeEnd; }
		set { m_iLocaIdRangeEnd = value; }
	}
}
