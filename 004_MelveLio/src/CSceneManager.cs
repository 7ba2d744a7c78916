/*
 * Measures the frame rate on demand and turns it into a performance index that scales particle
 * emission on the current scene control's low, normal and high priority effects.
 * StartDeviceQualityTest arms a five-second count that OnUpdateManager drives. The frame rate
 * divided by 30 becomes PerformanceIndex, which is the upper limit for CustomPerformanceIndex.
 * Emission is multiplied in place, so each change first applies the inverse factors for the old
 * index and then the factors for the new one, both when the custom index changes and when
 * SceneControl is swapped. AdjustTextureQuality separately picks a Unity quality level from the
 * screen resolution.
 */
using System;
using UnityEngine;

public class CSceneManager : CDralaviaManagerBase
{
	private static CSceneManager s_SceneManager;
	private CSceneControl m_SceneControl;
	
	#region - PerormanceTest + CustomPerformanceIndex -
	private float m_PerformanceIndex = CGameGlobals.PerformanceIndexRef;
	internal float PerformanceIndex
	{
		get { return this.m_PerformanceIndex; }
	}
	/// <summary>
	/// Clamps the new value to the range 0 to PerformanceIndexRef. If the custom index is now above
	/// this value, it is lowered through its setter, which rescales the effects.
	/// </summary>
	internal void SetPerformanceIndex(float a)
	{
		if (a!=this.m_PerformanceIndex)
		{
			if (a>CGameGlobals.PerformanceIndexRef)
				a=CGameGlobals.PerformanceIndexRef;
			if (a<0)
				a=0;
			this.m_PerformanceIndex=a;
			if (this.CustomPerformanceIndex>this.m_PerformanceIndex)
				this.CustomPerformanceIndex=this.m_PerformanceIndex;
		}
	}
	private float     m_CustomPerformanceIndex = CGameGlobals.PerformanceIndexRef;
	public  float CustomPerformanceIndex
	{
		get { return this.m_CustomPerformanceIndex; }
		set
		{
			if (value != this.m_CustomPerformanceIndex)
			{
				if (value>CGameGlobals.PerformanceIndexRef)
					value=CGameGlobals.PerformanceIndexRef;
				if (value<0)
					value=0;
				if (value>this.PerformanceIndex)
					value=this.PerformanceIndex;
				// This runs before the field changes, so the previous value is still known and its
				// scaling can be undone.
				this.AdjustOverlaysTransparency(value, this.m_CustomPerformanceIndex);
				this.m_CustomPerformanceIndex=value;
			}
		}
	}
	#endregion
	public CSceneControl SceneControl
	{
		get { return this.m_SceneControl; }
		set
		{
			// Reverses the current scaling on the outgoing scene, then applies it to the incoming
			// one.
			if (this.m_SceneControl!=value)
			{
				this.SetOverlaysTransparency(this.CustomPerformanceIndex);
				this.m_SceneControl=value;
				this.AdjustObjectsQuality(this.CustomPerformanceIndex);
			}
		}
	}
	public static CSceneManager Instance
	{
		get { return s_SceneManager; }
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_SceneManager=null;
	}
	
	protected override void OnAddManager()
	{
		s_SceneManager=this;
	}
	
	private float m_TestResult;
	private bool  m_IsPerformanceTest = false;
	private float m_TestTime          = 0;
	private int   m_TestFrames        = 0;

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		if (this.m_IsPerformanceTest)
			this.UpdateTest();
	}

	#region - PerformanceTest -
	public void StartDeviceQualityTest()
	{
		this.PrepareTest();
	}

	/// <summary>
	/// Passes the old index first, so its scaling is undone before the new one is applied.
	/// </summary>
	private void AdjustOverlaysTransparency(float a, float b)
	{
		if (a!=b)
			this.ChangeObjectsQuality(b, a);
	}

	/// <summary>
	/// The 480 by 320 check runs first, so it takes precedence. A screen above both limits keeps
	/// the current quality level and reports Full Res.
	/// </summary>
	public void AdjustTextureQuality()
	{

		string qualityLevelText = "Full Res";
		if (this.IsIphone480())
		{
			this.SetQualityLevel("MobileFast");
			qualityLevelText = "Quarter Res";
		}
		else
		{
			if (this.IsResLowerThanIphone5())
			{
				this.SetQualityLevel("MobileSimple");
				qualityLevelText = "Half Res";
			}
		}
		if ((object) CDevManager.Instance != null)
			CDevManager.Instance.ShowOutputText(qualityLevelText);
		CDralaviaDebug.Log("Quality Setting: " + qualityLevelText);
	}
	
	private bool IsResLowerThanIphone5()
	{
		return IsResLowerThan(1400f, 1100f);
	}
	
	private bool IsIphone480()
	{
		return IsResLowerThan(480f, 320f);
	}
	
	/// <summary>
	/// Height counts as the longer side unless the width is larger, so in both orientations the
	/// smaller dimension is tested against shorterSideLimit and the larger one against
	/// longerSideLimit. Either being at or below its limit gives true. Example: 2048 wide by 1536
	/// high against 1400 and 1100 gives 1536 &gt; 1100 and 2048 &gt; 1400, so false.
	/// </summary>
	private bool IsResLowerThan(float longerSideLimit, float shorterSideLimit)
	{
		float longerSide, shorterSide;
		bool isHorizontalOrientation;

		Resolution dp = Screen.currentResolution;
		longerSide = dp.height;
		shorterSide = Screen.currentResolution.width;
		isHorizontalOrientation = true;
		
		if (longerSide>shorterSide)
			isHorizontalOrientation = false;
			
		if ( isHorizontalOrientation && (longerSide <= shorterSideLimit || shorterSide <= longerSideLimit )
		  || !isHorizontalOrientation && (shorterSide <= shorterSideLimit || longerSide <= longerSideLimit ) )
			return true;
		return false;
	}
	
	/// <summary>
	/// Every exactly matching name is applied. An unknown name leaves the level unchanged.
	/// </summary>
	internal void SetQualityLevel(string qualityLevel)
	{
		for(int i=0; i<QualitySettings.names.Length; i++)
		{
			if(QualitySettings.names[i] == qualityLevel)
			{
				QualitySettings.SetQualityLevel(i);
			}
		}
	}

	/// <summary>
	/// Once at least five seconds of frame time have accumulated, the test disarms and frames per
	/// second become the result. For example, 150 frames over 5.0 seconds gives 30.
	/// </summary>
	private void UpdateTest()
	{
		if (this.m_IsPerformanceTest)
		{
			m_TestTime+= Time.deltaTime;
			m_TestFrames++;
			// performance test takes 5 seconds
			if (m_TestTime>=5.0f)
			{
				this.m_IsPerformanceTest= false;
				m_TestResult = m_TestFrames/m_TestTime;
				
				this.UpdateObjectsQuality(m_TestResult);
			}
		}
	}

	private void PrepareTest()
	{
		this.m_IsPerformanceTest = true;
		m_TestTime = 0;
		m_TestFrames = 0;
	}

	private void UpdateObjectsQuality(float aPerformanceIndex)
	{
		// 30 frames per second maps to 1 and 15 maps to 0.5 before SetPerformanceIndex clamps the
		// value.
		this.SetPerformanceIndex(aPerformanceIndex/30f);
	}
	#endregion

	#region - ObjectsQuality -
	/// <summary>
	/// Converts an index into an emission factor per priority. At or below PerformanceIndexMin, low
	/// gets 0, normal 0.33 and high 0.5. Above PerformanceIndexRef, all get 1. In between, the
	/// mapping is linear and higher priorities lose less. Example, with 0.5 between the limits: low
	/// 0.5, normal 0.665, high 0.75.
	/// </summary>
	private float GetPrioLevelQuality(float aPerformanceIndex, ScenePrioLevel aPrioLevel)
	{
		float retVal=1;
		switch (aPrioLevel)
		{
		case ScenePrioLevel.Low:
			if (aPerformanceIndex<=CGameGlobals.PerformanceIndexMin)
				retVal=0f;
			else if (aPerformanceIndex>CGameGlobals.PerformanceIndexRef)
				retVal=1f;
			else
				retVal=aPerformanceIndex;
			break;
		case ScenePrioLevel.Normal:
			if (aPerformanceIndex<=CGameGlobals.PerformanceIndexMin)
				retVal=0.33f;
			else if (aPerformanceIndex>CGameGlobals.PerformanceIndexRef)
				retVal=1f;
			else
				retVal=(1-0.33f)*aPerformanceIndex+0.33f;
			break;
		case ScenePrioLevel.High:
			if (aPerformanceIndex<=CGameGlobals.PerformanceIndexMin)
				retVal=0.5f;
			else if (aPerformanceIndex>CGameGlobals.PerformanceIndexRef)
				retVal=1f;
			else
				retVal=0.5f*aPerformanceIndex+0.5f;
			break;
		}
		CDralaviaDebug.Log(retVal.ToString());
		return retVal;
	}
	
	private void ChangeObjectsQuality(float a, float b)
	{
		this.SetOverlaysTransparency(a);
		this.AdjustObjectsQuality(b);
	}

	private void AdjustObjectsQuality(float aPerformanceIndex)
	{
		if ( this.SceneControl!=null && aPerformanceIndex!=1 )
		{
			float quality;
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.Low);
			this.UpdatePrioLevelQuality(this.SceneControl.LowPrioEffects, quality);
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.Normal);
			this.UpdatePrioLevelQuality(this.SceneControl.NormalPrioEffects, quality);
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.High);
			this.UpdatePrioLevelQuality(this.SceneControl.HighPrioEffects, quality);
		}
	}
	/// <summary>
	/// Applies the reciprocal of each priority's factor, which reverses an earlier multiplication
	/// by it: a factor of 0.5 halved emission and 2 restores it. A factor of 0 is passed on as 0,
	/// which toggles the objects once more.
	/// </summary>
	private void SetOverlaysTransparency(float aPerformanceIndex)
	{
		if ( this.SceneControl!=null && aPerformanceIndex!=1 )
		{
			float quality;
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.Low);
			float invQuality;
			if (quality<=0)
				invQuality=0;
			else
				invQuality=1/quality;
			this.UpdatePrioLevelQuality(this.SceneControl.LowPrioEffects, invQuality);
			
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.Normal);
			if (quality<=0)
				invQuality=0;
			else
				invQuality=1/quality;
			this.UpdatePrioLevelQuality(this.SceneControl.NormalPrioEffects, invQuality);
			
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.Normal);
			if (quality<=0)
				invQuality=0;
			else
				invQuality=1/quality;
			
			quality = GetPrioLevelQuality(aPerformanceIndex, ScenePrioLevel.High);
			invQuality = 1/quality;
			
			this.UpdatePrioLevelQuality(this.SceneControl.HighPrioEffects, invQuality);
		}
	}
	
	/// <summary>
	/// Multiplies emission in place, so calls compound, which is why an old scaling is reversed
	/// before a new one is applied. A quality of zero or below flips each object's active state
	/// instead. An object carrying both a ParticleSystem and a ParticleEmitter has both adjusted.
	/// </summary>
	private void UpdatePrioLevelQuality(GameObject[] partcileSystemsOrEmitters, float quality)
	{
		for (int i=0; i<partcileSystemsOrEmitters.Length; i++)
		{
			//the component is a particle system:
			ParticleSystem particleSystem = partcileSystemsOrEmitters[i].GetComponent<ParticleSystem>();
			if (particleSystem!=null)
			{
				if (quality>0)
				{
					particleSystem.emissionRate*=quality;
				}
				else
				{
					if (particleSystem.gameObject.active)
						particleSystem.gameObject.active=false;
					else
						particleSystem.gameObject.active=true;
				}
			}
			//the component is a particle emitter:
			ParticleEmitter particleEmitter = partcileSystemsOrEmitters[i].GetComponent<ParticleEmitter>();
			if (particleEmitter!=null)
			{
				if (quality>0)
				{
					particleEmitter.minEmission*=quality;
					particleEmitter.maxEmission*=quality;
				}
				else
				{
					if (particleEmitter.gameObject.active)
						particleEmitter.gameObject.active=false;
					else
						particleEmitter.gameObject.active=true;
				}
			}
		}
	}

	#endregion
}
