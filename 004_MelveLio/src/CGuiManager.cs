/*
 * Holds one globally reachable GUI manager. It records the strongest button state reported between
 * updates. It also maps GUI positions between the fixed 512x384 base and a virtual resolution that
 * is widened to the screen's aspect ratio. Registering the manager sets the static instance and
 * computes the resolutions. When an update finds the screen size changed, it recomputes them,
 * moves every CGuiPositionAdjComponent from the old layout to the new one, notifies each
 * CGuiScreen, and invokes the registered delegate.
 */
using System;
using UnityEngine;



public class CGuiManager : CDralaviaManagerBase
{
	// public API

	public static CGuiManager Instance
	{
		get
		{
			return s_instance;
		}
	}

	public CGuiManager()
	{

	}

	/// <summary>
	/// Keeps the highest state reported since the last update, so the result does not depend on
	/// call order. This relies on the EState values being ordered.
	/// </summary>
	public void SetAnyButtonPressed( CStateObjects.EState _eState )
	{
		if ( _eState > m_eAnyState )
		{
			m_eAnyState = _eState;
		}
	}

	public bool IsAnyButtonPressed()
	{
		if ( m_eAnyState == CStateObjects.EState.STATE_PRESSED )
			return true;

		return false;
	}

	public void SetAnyButtonOver( bool _over )
	{
		m_bAnyButtonOver = _over;
	}

	/// <summary>
	/// Reads the stored state, so it is true for STATE_OVER and for any state ordered above it.
	/// </summary>
	public bool IsAnyButtonOver()
	{
		if ( m_eAnyState >= CStateObjects.EState.STATE_OVER )
			return true;

		return false;
	}
	
	public string GetInfo()
	{
		return "CGuiManager:\n";
	}

	public Vector3 RestoreTranslatedPosition( Vector3 _vPos, CGuiPositionAdjComponent _posAdjComponent )
	{
		return RestoreTranslatedPosition( _vPos, _basicVirtualResolution, _guiResolutionHalfVirtual, _posAdjComponent );
	}

	/// <summary>
	/// Reverses GetTranslatedPosition, restoring the layout position. With a base half-width of 512
	/// and a virtual half-width of 600, x=650 maps back to 562. A coordinate of exactly zero, or an
	/// axis not flagged on the component, is left unchanged.
	/// </summary>
	public Vector3 RestoreTranslatedPosition( Vector3 _vPos, Vector3 _vGuiResHalf, Vector3 _vGuiResHalfVirt, CGuiPositionAdjComponent _posAdjComponent )
	{
		Vector3 pos = new Vector3();
		pos.x = _vPos.x;
		pos.y = _vPos.y;
		pos.z = _vPos.z;

		if ( _posAdjComponent.m_bAdjustHorizontally )
		{
			if ( _vPos.x > 0.0f )
			{
				pos.x = _vPos.x - _vGuiResHalfVirt.x;
				pos.x += _vGuiResHalf.x;
			}
			else if ( _vPos.x < 0.0f )
			{
				pos.x = _vPos.x + _vGuiResHalfVirt.x;
				pos.x -= _vGuiResHalf.x;
			}
		}
		if ( _posAdjComponent.m_bAdjustVertically )
		{
			if ( _vPos.y > 0.0f )
			{
				pos.y = _vPos.y - _vGuiResHalfVirt.y;
				pos.y += _vGuiResHalf.y;
			}
			else if ( _vPos.y < 0.0f )
			{
				pos.y = _vPos.y + _vGuiResHalfVirt.y;
				pos.y -= _vGuiResHalf.y;
			}
		}
		return pos;
	}

	public Vector3 GetTranslatedPosition( Vector3 _vPos, CGuiPositionAdjComponent _posAdjComponent )
	{
		return GetTranslatedPosition( _vPos, _basicVirtualResolution, _guiResolutionHalfVirtual, _posAdjComponent );
	}

	/// <summary>
	/// Keeps an element's distance to the nearest screen edge. With a base half-width of 512 and a
	/// virtual half-width of 600, x=500 becomes 588 and x=-500 becomes -588.
	/// </summary>
	public Vector3 GetTranslatedPosition( Vector3 _vPos, Vector3 _vGuiResHalf, Vector3 _vGuiResHalfVirt, CGuiPositionAdjComponent _posAdjComponent )
	{
		Vector3 pos = new Vector3();
		pos.x = _vPos.x;
		pos.y = _vPos.y;
		pos.z = _vPos.z;

		if ( _posAdjComponent.m_bAdjustHorizontally )
		{
			if ( _vPos.x > 0.0f )
			{
				pos.x = _vPos.x - _vGuiResHalf.x;
				pos.x += _vGuiResHalfVirt.x;
			}
			else if ( _vPos.x < 0.0f )
			{
				pos.x = _vPos.x + _vGuiResHalf.x;
				pos.x -= _vGuiResHalfVirt.x;
			}
		}
		if ( _posAdjComponent.m_bAdjustVertically )
		{
			if ( _vPos.y > 0.0f )
			{
				pos.y = _vPos.y - _vGuiResHalf.y;
				pos.y += _vGuiResHalfVirt.y;
			}
			else if ( _vPos.y < 0.0f )
			{
				pos.y = _vPos.y + _vGuiResHalf.y;
				pos.y -= _vGuiResHalfVirt.y;
			}
		}
		return pos;
	}
	
	public Vector3 GetVirtualResolutionHalf() { return _guiResolutionHalfVirtual; }
	/// <summary>
	/// The stored value is a half extent, so the full resolution is twice it.
	/// </summary>
	public Vector3 GetVirtualResolution() { return _guiResolutionHalfVirtual * 2; }

	public CDralaviaGenericDelegate< System.Action > OnResolutionChanged
	{
		get { return _onResolutionChanged; }
		set { _onResolutionChanged = value; }
	}

	protected override void OnAddManager()
	{
		s_instance = this;
		RecalculateScreenResolution();
	}

	protected override void OnRemoveManager()
	{
		s_instance = null;
	}

	protected override void OnUpdateManager( float aTimeElapsed )
	{
		// Cleared at the start of each update, so queries made after it only see states reported
		// since this point.
		m_eAnyState = CStateObjects.EState.STATE_NORMAL;
		m_bAnyButtonOver = false;

		if (
			( _screenResolution.x != Screen.width ) ||
			( _screenResolution.y != Screen.height )
			)
		{
			// Captured before RecalculateScreenResolution overwrites the virtual half. The base
			// value is not changed there, so only the virtual half differs between the two
			// mappings.
			Vector3 oldVirtualResolutionHalf = _basicVirtualResolution;
			Vector3 oldVirtualResolutionHalfVirtual = _guiResolutionHalfVirtual;

			RecalculateScreenResolution();

			CGuiPositionAdjComponent[] _PosAdjs = ( CGuiPositionAdjComponent[] )UnityEngine.Object.FindObjectsOfType( typeof( CGuiPositionAdjComponent ) );
			for ( int i = 0; i < _PosAdjs.Length; ++i )
			{
				// Each object is first mapped back to its layout position using the old virtual
				// half, then mapped forward using the new one. This way repeated resizes don't
				// build up offsets.
				Vector3 tNewPosition = _PosAdjs[i].transform.position;
				Vector3 tOldPosition = RestoreTranslatedPosition( tNewPosition, oldVirtualResolutionHalf, oldVirtualResolutionHalfVirtual, _PosAdjs[i] );
				
				_PosAdjs[i].transform.position = GetTranslatedPosition( tOldPosition, _PosAdjs[i] );
			}

			// Rescale screens, if they need
			foreach ( CGuiScreen Iterator in (CGuiScreen[])GameObject.FindObjectsOfType( typeof( CGuiScreen ) ) )
				Iterator.OnResolutionChanged();

			// If there is a OnResolutionChanged delegate registered, call it
			if ( _onResolutionChanged.Valid )
				_onResolutionChanged.Invoke();
		}
	}


	// private API

	private void RecalculateScreenResolution()
	{
		// Cache current screen dimensions
		_screenResolution.x = Screen.width;
		_screenResolution.y = Screen.height;
		
		// The resolution the GUI was designed for
		float baseResolutionAspectRelation = 512.0f / 384.0f;
		// For example, 1024x768 gives 1.333, which equals the 512/384 base ratio.
		_aspectRelation = _screenResolution.x / _screenResolution.y;

		// The values that are used in tk2dCamera...
		if ( PreventGuiScalingOnResolutionChange )
		{
			if ( m_vOriginalResolution.y > 0.0f )				// TK2D camera can have issues when CInputManager is never initialized, so that the resolution is weird. This fixes the issue once CInputManager gets initialized
			{
				float origAspectRelation = m_vOriginalResolution.x / m_vOriginalResolution.y;
				float aspectFactor = _aspectRelation / origAspectRelation;

				// The width ratio divided by the aspect change simplifies to Screen.height /
				// original height. Both axes therefore get the same factor.
				TargetGuiScalingFactor.x = ( ( float )Screen.width / m_vOriginalResolution.x ) * ( ( 1.0f / aspectFactor ) );
				TargetGuiScalingFactor.y = ( ( float )Screen.height / m_vOriginalResolution.y );
			}
			else
			{
				m_vOriginalResolution = new Vector3( ( float )Screen.width, ( float )Screen.height );
				TargetGuiScalingFactor.x = 1.0f;
				TargetGuiScalingFactor.y = 1.0f;
			}
		}
		else
		{
			TargetGuiScalingFactor.x = 1.0f;
			TargetGuiScalingFactor.y = 1.0f;
		}
		// The half height stays at the base 384 and the half width follows the screen aspect. A
		// 1920x1080 screen gives 384 × 1.778 ≈ 682.7.
		_guiResolutionHalfVirtual = new Vector3( _basicVirtualResolution.y * _aspectRelation, _basicVirtualResolution.y, 0.0f );				// Expanded Virtual resolution (is expanded to fit the displayed aspect ratio)
		_guiResolutionHalfVirtual.x *= TargetGuiScalingFactor.x;
		_guiResolutionHalfVirtual.y *= TargetGuiScalingFactor.y;
		
		// For a 16:9 screen the factor is 1.778 / 1.333 ≈ 1.333. The y factor is always 1.
		float screenAspectRatioFactor = _aspectRelation / baseResolutionAspectRelation;									// with this factor all GUI elements are corrected according to the chosen tk2d resolution
		_baseCorrectionFactor.x = screenAspectRatioFactor;
		_baseCorrectionFactor.y = 1;
	}

	// Returns the correction factor that all GUI element should have their dimensions multiplied with
	public Vector3 BaseCorrectionFactor
	{
		get
		{
			return _baseCorrectionFactor;
		}
	}

	// Returns the current screen resolution (which did not exist in Unity 3.4)
	public Vector3 ScreenResolution
	{
		get
		{
			return _screenResolution;
		}
	}

	private Vector3 _screenResolution = new Vector3();
	private Vector3 _baseCorrectionFactor;
	private Vector3 _guiResolutionHalfVirtual;
	private CStateObjects.EState m_eAnyState;
	private bool m_bAnyButtonOver;
	private float _aspectRelation = 1.0f;
	private static CGuiManager s_instance = null;
	/// <summary>
	/// Passed as the half extent in the short translation overloads. Its y also sets the virtual
	/// half height.
	/// </summary>
	private Vector3 _basicVirtualResolution = new Vector3( 512, 384, 0 );		// Base resolution is defined in Vector!
	private CDralaviaGenericDelegate< System.Action > _onResolutionChanged = new CDralaviaGenericDelegate< System.Action >();

	// Unit test improvements
	public static bool PreventGuiScalingOnResolutionChange = false;
	/// <summary>
	/// Multiplies the virtual half resolution. It stays at 1,1 unless
	/// PreventGuiScalingOnResolutionChange is set.
	/// </summary>
	public Vector2 TargetGuiScalingFactor = new Vector2( 1.0f, 1.0f );
	private Vector3 m_vOriginalResolution = new Vector3();
}
