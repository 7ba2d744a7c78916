/*
 * Drives a 2D camera that eases its position and orthographic size toward target values instead of
 * jumping, on top of CCamera2D. Activate stores the smoothing factors and border tolerance, runs
 * the base activation, then works out the largest ortho size that still fits inside the arena
 * shrunk by that tolerance. Each Update first spends leftover drag speed as inertia once input
 * scrolling stops. It then pushes the camera out of the tolerance band, caps its zoom, and, while
 * fix scrolling is on, pins its height to the line set by ActivateFixScrolling. The overridden
 * adjust methods move the camera a fraction of the remaining distance each frame and clamp the
 * result.
 */
using UnityEngine;

public class CCamera2DSmooth : CCamera2D
{
	/// <summary>
	/// Created on the first read of Instance; later reads return the same component.
	/// </summary>
	private static CCamera2DSmooth s_instance = null;
	
	protected float m_fPositionCurrentTotalDistance = 0;
	/// <summary>
	/// Width of the band inside each arena edge that Update eases the camera out of; zero turns
	/// that correction off.
	/// </summary>
	protected float m_fPositionBorderTolerance = 0;
	/// <summary>
	/// Largest ortho size for the arena shrunk by the tolerance on every side, computed in
	/// Activate; Update eases the zoom back below it.
	/// </summary>
	protected float m_fOrthoSizeMaxMinusTolerance = 0;
		
	protected bool		m_bFixScrollActive = false;
	protected Vector2 	m_vFixScrollLeftPosition;
	protected Vector2 	m_vFixScrollRightPosition;
	protected Vector2 	m_vFixScrollDirection;
	/// <summary>
	/// Working copies of the line that GetFixScrollingVectorFunctionYValue evaluates;
	/// ActivateFixScrolling sets them equal to the endpoint fields above.
	/// </summary>
	protected Vector2 	m_vFixScrollCurrentLeftPosition;
	protected Vector2 	m_vFixScrollCurrentRightPosition;	
	protected Vector2 	m_vFixScrollCurrentDirection;
	
	protected float m_fOrthoSizeSmoothFactor = 1;
	protected float m_fPositionSmoothFactor = 1;
	protected float m_fPositionBorderToleranceSmoothFactor = 1;
	protected float m_fOrthoSizeBorderToleranceSmoothFactor = 1;
	
	private bool m_bSmoothScrolling = false;
	private bool m_bSmoothScrollingActive = false;
	private float m_fScrollStiffness = 1;
	/// <summary>
	/// Last drag delta recorded while Fire1 is held; Update spends and decays it as inertia.
	/// </summary>
	protected Vector2 m_vScrollSpeed = new Vector2();

	public static CCamera2DSmooth Instance
	{
		get
		{
			if(s_instance == null)
			{
				// Creates the Unity camera through the base helper and attaches this component to
				// that camera's GameObject.
				InitCamera(out m_instanceUnityCamera);
				s_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2DSmooth>();
			}
			
			return s_instance;
		}
	}
	
	public bool SmoothScrollingEnabled
	{
		get{return m_bSmoothScrolling;}
		set{m_bSmoothScrolling = value;}
	}
	
	public float ScrollStiffness
	{
		get{return m_fScrollStiffness;}
		set{m_fScrollStiffness = value;}
	}
	
	public bool SmoothScrollingActive
	{
		get{return m_bSmoothScrollingActive;}
	}
	
	public override void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
	{
		// Defaults: tolerance 10, all smoothing factors 1, camera not flipped, culling mask 17.
		Activate(
		_leftBottomBorderPos,
		_rightTopRightPos,
		10,1,1,1,
		_initOrthoSize,
		false,17,_cameraType);
	}
	
	public virtual void Activate(
	Vector2 _leftBottomBorderPos,
	Vector2 _rightTopRightPos,
	float _borderTolerance,
	float _borderToleranceSmoothFactor,
	float _orthoSizeSmoothFactor,
	float _positionSmoothFactor,
	float _initOrthoSize,
	bool _cameraFlipped,
	int _cullingmask)
	{
		// This overload always uses CameraType.Vertical.
		Activate(_leftBottomBorderPos,_rightTopRightPos,_borderTolerance,_borderToleranceSmoothFactor,_orthoSizeSmoothFactor,_positionSmoothFactor,_initOrthoSize,_cameraFlipped,_cullingmask,CameraType.Vertical);
	}
	
	public virtual void Activate(
	Vector2 _leftBottomBorderPos,
	Vector2 _rightTopRightPos,
	float _borderTolerance,
	float _borderToleranceSmoothFactor,
	float _orthoSizeSmoothFactor,
	float _positionSmoothFactor,
	float _initOrthoSize,
	bool _cameraFlipped,
	int _cullingmask,
	CameraType _cameraType)
	{
		m_fPositionBorderTolerance = _borderTolerance;
		m_fPositionBorderToleranceSmoothFactor = _borderToleranceSmoothFactor;
		m_fOrthoSizeSmoothFactor = _orthoSizeSmoothFactor;
		m_fPositionSmoothFactor = _positionSmoothFactor;
		
		Activate(
		_leftBottomBorderPos,
		_rightTopRightPos,
		_initOrthoSize,
		_cameraFlipped,
		_cullingmask,
		_cameraType);
		
		// Set on every activation through this overload, whatever the camera type.
		ScrollingFreezeYActive = true;
		
		// Arena size minus the tolerance on both sides, read after the base Activate call. For
		// example, an arena of 100 by 50 with tolerance 10 gives 80 by 30. Only the maximum limit
		// is kept.
		Vector2 leftTop = new Vector2(m_vArenaSize.x - 2.0f * m_fPositionBorderTolerance, m_vArenaSize.y - 2.0f * m_fPositionBorderTolerance);
		float minDummy;
		CalcOrthoSizeLimits(leftTop, out minDummy ,out m_fOrthoSizeMaxMinusTolerance);
	}
	
	public virtual void ActivateFixScrolling(Vector2 _fixScrollLeftPos, Vector2 _fixScrollRightPos)
	{
		m_bFixScrollActive = true;
		m_vFixScrollLeftPosition = _fixScrollLeftPos;
		m_vFixScrollRightPosition = _fixScrollRightPos;
		// Unit direction from the left point to the right point;
		// GetFixScrollingVectorFunctionYValue divides by its x part to find how far along the line
		// a camera x lies.
		m_vFixScrollDirection = (_fixScrollRightPos - _fixScrollLeftPos).normalized;
		m_vFixScrollCurrentDirection = m_vFixScrollDirection;
		m_vFixScrollCurrentLeftPosition = m_vFixScrollLeftPosition;
		m_vFixScrollCurrentRightPosition = m_vFixScrollRightPosition;
	}
	
	public virtual void DeactivateFixScrolling()
	{
		m_bFixScrollActive = false;
	}
	
	public virtual bool GetFixScrollPositionRatioFactor(out float _ratioFactor)
	{
		// A horizontal line returns false with a factor of 1. Otherwise slope is run over rise and
		// the factor is 1024/768 divided by it. For example, points (0,0) and (10,5) give slope 2
		// and a factor of about 0.667.
		_ratioFactor = 1.0f;
		float xDiff = m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x;
		float yDiff = m_vFixScrollRightPosition.y - m_vFixScrollLeftPosition.y;
		if(yDiff == 0)
		{
			return false;
		}
		
		float slope = xDiff / yDiff;
		_ratioFactor = 1024.0f/768.0f/slope;
		return true;
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// Inertia runs only while no input scroll is active; during a drag,
		// CalcScrollingCameraPosition refreshes the speed instead.
		if(CInputManager.Instance.ActivatedScrolling == false)
		{
			if(m_bSmoothScrolling == true)
			{
				// Raised every frame and lowered below once the speed has decayed under 0.1, so it
				// reads true only while inertia still moves the camera.
				m_bSmoothScrollingActive = true;
				Vector2 dstPosition = PositionTargetValue;
				
				if(FlippedCamera == false)
				{
					dstPosition -= m_vScrollSpeed;
				}
				else
				{
					dstPosition += m_vScrollSpeed;
				}
				
				// Speed shrinks by stiffness times frame time each frame. For example, speed
				// (2,0), stiffness 1 and 0.02 s leave (1.96,0). A larger stiffness ends the glide
				// sooner.
				m_vScrollSpeed -= m_vScrollSpeed * m_fScrollStiffness * Time.deltaTime;
				if(m_vScrollSpeed.magnitude < 0.1)
				{
					m_vScrollSpeed = new Vector2();
					m_bSmoothScrollingActive = false;
				}
				
				SetCameraPosition(dstPosition);
			}
		}

		if(Activated == true)
		{
			
			// Border and fix-scroll corrections work on copies of the position and ortho size,
			// which are written back only if something changed.
			if(m_fPositionBorderTolerance > 0 || m_bFixScrollActive == true)
			{
				CalcCameraPositionLimits();
				
				float minBottomY = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
				float maxTopY = m_vPositionRightTop.y - m_fPositionBorderTolerance;
				
				Vector3 checkPos = Position;
				float checkOrthoSize = m_instanceUnityCamera.orthographicSize;
	
				if(m_fPositionBorderTolerance > 0)
				{
					if(m_bClampCamera == true)
					{
						// Each axis is nudged inward by tolerance times an ease-out factor times
						// frame time, so the camera drifts out of the band over several frames
						// rather than snapping; at most one side per axis applies.
						if(IsPositionAdjusted() == true)
						{
							float smoothAdjust = CUtils.DeltaTime * m_fPositionBorderToleranceSmoothFactor;
							
							if(checkPos.x <= m_vPositionLeftBottom.x + m_fPositionBorderTolerance)
							{
								float adjustEaseFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, checkPos.x, m_vPositionLeftBottom.x + m_fPositionBorderTolerance, m_fPositionBorderTolerance);
								checkPos.x += m_fPositionBorderTolerance * adjustEaseFactor * smoothAdjust; // += because it is the left side
							}
							else if(checkPos.x >= m_vPositionRightTop.x - m_fPositionBorderTolerance)
							{
								float adjustEaseFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, checkPos.x, m_vPositionRightTop.x - m_fPositionBorderTolerance, m_fPositionBorderTolerance);
								checkPos.x -= m_fPositionBorderTolerance * adjustEaseFactor * smoothAdjust; // -= because it is the right side
							}
							
							if(checkPos.y <= m_vPositionLeftBottom.y + m_fPositionBorderTolerance)
							{
								float adjustEaseFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, checkPos.y, m_vPositionLeftBottom.y + m_fPositionBorderTolerance, m_fPositionBorderTolerance);
								checkPos.y += m_fPositionBorderTolerance * adjustEaseFactor * smoothAdjust; // += because its at the bottom
							}
							else if(checkPos.y >= m_vPositionRightTop.y - m_fPositionBorderTolerance)
							{
								float adjustEaseFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, checkPos.y, m_vPositionRightTop.y - m_fPositionBorderTolerance, m_fPositionBorderTolerance);
								checkPos.y -= m_fPositionBorderTolerance * adjustEaseFactor * smoothAdjust; // -= because its at the top
							}
						}
						
						// Zoom beyond the tolerance-reduced maximum is pulled back by a fraction
						// of the excess each frame, eased over the span up to the full maximum.
						if(checkOrthoSize > m_fOrthoSizeMaxMinusTolerance)
						{
							float adjustCamera = 10.0f * CUtils.DeltaTime * m_fOrthoSizeBorderToleranceSmoothFactor;
							float diff = checkOrthoSize - m_fOrthoSizeMaxMinusTolerance;
							float easeFactor = CUtils.GetEaseFactor(
											CUtils.EaseType.EaseOut,
											checkOrthoSize, 
											m_fOrthoSizeMaxMinusTolerance, 
											m_fOrthoSizeMax - m_fOrthoSizeMaxMinusTolerance, 
											0.3f);
							checkOrthoSize = checkOrthoSize - diff * easeFactor * adjustCamera;
						}
					}
			    }
				
				if(m_bFixScrollActive == true)
				{
					// Fix scrolling overrides any vertical border nudge: y comes from the line at
					// the current x, limited to the inset range.
					float checkYVectorFunPosition = GetFixScrollingVectorFunctionYValue(checkPos.x);
					float clampedFixScrollingYValue = CUtils.Clamp(checkYVectorFunPosition,minBottomY,maxTopY);
					checkPos.y = clampedFixScrollingYValue;
				}
				
				if(Position != (Vector2)checkPos)
				{
					AdjustCameraPosition(checkPos);
					// The target moves too, so UpdateAdjustPosition does not ease the camera back
					// to where it was.
					AdjustPositionTargetValue(checkPos);
				}
				
				if(m_instanceUnityCamera.orthographicSize != checkOrthoSize)
				{
					SetSaveOrthoSize(checkOrthoSize);
					// The target matches the corrected size, so UpdateAdjustOrthoSize keeps it.
					m_fOrthoSizeTargetValue = checkOrthoSize;
				}

			}
		}
	}
	
	protected override void UpdateAdjustOrthoSize()
	{
		if(m_instanceUnityCamera == null)
			return;
		
		// Steps a fraction of the remaining difference and lands exactly on the target if the step
		// would cross it. For example, size 5, target 7 and a combined factor of 1.5 would give 8,
		// which becomes 7. The result is then held within the min and max ortho size.
		float adjustCamera = 60 * CUtils.DeltaTime * m_fOrthoSizeSmoothFactor;
		float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, m_instanceUnityCamera.orthographicSize, OrthoSizeTargetValue, 100, 0.2f);
		float diff = OrthoSizeTargetValue - m_instanceUnityCamera.orthographicSize;
		float newSize = m_instanceUnityCamera.orthographicSize + diff * easeFactor * adjustCamera;
		
		if(m_instanceUnityCamera.orthographicSize < OrthoSizeTargetValue && newSize > OrthoSizeTargetValue)
		{
			newSize = OrthoSizeTargetValue;
		}
		else if(m_instanceUnityCamera.orthographicSize > OrthoSizeTargetValue && newSize < OrthoSizeTargetValue)
		{
			newSize = OrthoSizeTargetValue;
		}
		
		newSize = CUtils.Clamp(newSize,m_fOrthoSizeMin,m_fOrthoSizeMax);
		
		SetSaveOrthoSize(newSize);
	}
	
	protected override void UpdateAdjustPosition()
	{
		// Same scheme as the ortho size: move by the distance times ease times 30 times frame
		// time, snap x and y separately to the target when a step would cross it, then clamp.
		float adjustCamera = 30 * CUtils.DeltaTime * m_fPositionSmoothFactor;
		Vector2 totalDistance = PositionTargetValue - (Vector2)Position;
		float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, 0, totalDistance.magnitude, 500, 0.2f);
		
		Vector3 newVec = (Vector3)Position + ((Vector3)totalDistance) * easeFactor * adjustCamera;
		
		if((Position.x < PositionTargetValue.x && newVec.x > PositionTargetValue.x) ||
		   (Position.x > PositionTargetValue.x && newVec.x < PositionTargetValue.x))
		{
			newVec.x = PositionTargetValue.x;	
		}
		if((Position.y < PositionTargetValue.y && newVec.y > PositionTargetValue.y) ||
		   (Position.y > PositionTargetValue.y && newVec.y < PositionTargetValue.y))
		{
			newVec.y = PositionTargetValue.y;	
		}
		
		newVec = ClampTargetCameraPosition(newVec);
		
		AdjustCameraPosition(newVec);
	}
	
	protected override Vector2 ClampTargetCameraPosition(Vector2 _newPosition)
	{
		// Without ClampCamera the position passes through unchanged.
		if(ClampCamera == true)
		{
			_newPosition.x = CUtils.Clamp(_newPosition.x,m_vPositionLeftBottom.x,m_vPositionRightTop.x);
				
			if(m_bFixScrollActive == true)
			{
				// With fix scrolling the incoming y is discarded and taken from the line. It is
				// then limited first to the inset range and finally to the full limits.
				_newPosition.y = GetFixScrollingVectorFunctionYValue(_newPosition.x);
				float minBottomY = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
				float maxTopY = m_vPositionRightTop.y - m_fPositionBorderTolerance;
				_newPosition.y = CUtils.Clamp(_newPosition.y,minBottomY,maxTopY);
			}
				
			_newPosition.y = CUtils.Clamp(_newPosition.y,m_vPositionLeftBottom.y,m_vPositionRightTop.y);
		}
		
		return _newPosition;
	}
	
	public float GetFixScrollingVectorFunctionYValue(float _cameraXPos)
	{
		// Treats the line as the left point plus t times its direction, with t = (x − left.x) /
		// direction.x. For example, left (0,0), right (10,5) and x = 4 give t ≈ 4.47 and y = 2. An
		// x of 20 would give 10, clamped to the endpoints' top of 5.
		float difference = _cameraXPos - m_vFixScrollCurrentLeftPosition.x;
		float maxFactor = difference / m_vFixScrollCurrentDirection.x;
		float newYPos = m_vFixScrollCurrentLeftPosition.y + maxFactor * m_vFixScrollCurrentDirection.y;			
		float maxY = (m_vFixScrollLeftPosition.y > m_vFixScrollRightPosition.y ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y);
		float minY = (m_vFixScrollLeftPosition.y < m_vFixScrollRightPosition.y ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y);
		if(newYPos > maxY)
		{
			newYPos = maxY;
		}
		else if(newYPos < minY)
		{
			newYPos = minY;
		}
		// The line marks the view's bottom edge: orthographicSize is half the view height, so
		// adding it puts the camera centre above the line. For example, y 2 with size 3 gives 5.
		newYPos = newYPos + m_instanceUnityCamera.orthographicSize;
		
		return newYPos;
	}
	
	protected override void CalcScrollingCameraPosition(Vector2 _positionDiff)
	{
		base.CalcScrollingCameraPosition(_positionDiff);
		
		// Only a drag with Fire1 held records its delta as the speed that Update later turns into
		// inertia.
		if(Input.GetButton("Fire1"))
		{
			m_vScrollSpeed = _positionDiff;
		}
	}
}
