/*
 * Plays particle effects by cloning the template objects in EffectObjects. Start sets every
 * particle system in the templates to play on awake and then deactivates the templates, so only
 * the clones run. StartEffect clamps the index and clones the chosen template, inactive, under the
 * template's parent. It attaches a CAutoDestruct timed to the template's longest particle
 * lifetime, then activates the clone, which starts its systems. ChildObject chooses whether
 * activation and particle lookup cover the whole hierarchy or only the object itself.
 */
using UnityEngine;

/// <summary>
/// 
/// 구현목적 : 이펙트에 대한 처리 및 지속성 체크
/// </summary>

[AddComponentMenu("DRALAVIAEffects/EffectControl")]
public class CEffectControl : MonoBehaviour {
	
	public GameObject[] EffectObjects;		// 발생할 이펙트
	public bool ChildObject = false;		// 이펙트 오브젝트가 Child 형태인지

	// Use this for initialization
	protected virtual void Start () 
	{
		for ( int i = 0 ; i < EffectObjects.Length ; i++)
		{
			ParticleSystem[] objectArray = GetParticleSystem(EffectObjects[i]);
			
			if ( objectArray != null )
			{
				for (int j = 0 ; j < objectArray.Length ; j++ )
				{
					// Playback starts when a clone is activated, which works because every system
					// is set to play on awake.
					objectArray[j].playOnAwake = true;
				}
			}
			
			// 자식형태는 비활성화 처리를 다르게 해준다
			if( ChildObject )
			{
				EffectObjects[i].SetActiveRecursively(false);
			}
			else
			{
				EffectObjects[i].active = false;	// GameObj 가 Active 상태면 이펙트가 미리 생성됨
			}
		}
		
	}
	
	// 이펙트 발생
	public virtual void StartEffect( int _idx )
	{
		if ( EffectObjects != null )
		{
			// Out-of-range indices are clamped: with three templates, 5 becomes 2 and -1 becomes
			// 0.
			if ( _idx >= EffectObjects.Length )
				_idx = EffectObjects.Length - 1;
			
			if ( _idx < 0 ) 
				_idx = 0;
			
			GameObject newEffect = DuplicateEffect(EffectObjects[_idx]);
			SetGameObjectActive(newEffect,true);
		}
	}

	// 이펙트 복제
	protected virtual GameObject DuplicateEffect( GameObject _object )
	{
		GameObject newEffect = null;
		
		if ( EffectObjects != null )
		{
			newEffect = GameObject.Instantiate(_object, _object.transform.position, _object.transform.rotation) as GameObject;
			// The clone stays inactive while it is set up; StartEffect activates it afterwards.
			SetGameObjectActive(newEffect,false);
			newEffect.transform.parent = _object.transform.parent;
			
			float lifeTime = GetTotalifeTime(_object);
			// A lifetime of 0, as for a template with no particle systems, adds no CAutoDestruct,
			// so this class never removes that clone.
			if ( lifeTime > 0 )
			{
				CAutoDestruct autoDestruct = newEffect.AddComponent<CAutoDestruct>();
				autoDestruct.LifeTime = lifeTime;
			}
		}

		return newEffect;
	}
	
	// 활성화
	protected virtual void SetGameObjectActive( GameObject _object , bool _value )
	{
		if ( ChildObject )
			_object.SetActiveRecursively(_value); 
		else
			_object.active = _value;
	}
	
	// 파티클 시스템 취득
	protected virtual ParticleSystem[] GetParticleSystem( GameObject _object )
	{
		ParticleSystem[] objectArray = null;
		
		if ( _object )
		{
			if( !ChildObject )
			{
				objectArray = _object.GetComponents<ParticleSystem>();
			}
			else
			{
				// GetComponentsInChildren skips inactive objects, so the tree is switched on for
				// the lookup and off again afterwards, which leaves the template inactive.
				_object.SetActiveRecursively(true);
				var particleSystem = _object.GetComponent<ParticleSystem>();
				var childParticleSystems = _object.GetComponentsInChildren<ParticleSystem>();
	
				int extraCount = 0;
				if (particleSystem)
					extraCount ++;
				if (childParticleSystems != null)
					extraCount += childParticleSystems.Length;
	
				objectArray = new ParticleSystem[extraCount];
	
				int tempIndex = 0;
				if (particleSystem)
				{
					objectArray[0] = particleSystem;
					tempIndex ++;
				}
				
				for (int idx = 0; idx < childParticleSystems.Length; idx ++)
				{
					objectArray[tempIndex] = childParticleSystems[idx];
					tempIndex ++;
				}
				
				_object.SetActiveRecursively(false);
			}

		}
		
		return objectArray;
	}
	
	// 최대 생존 시간 취득
	protected virtual float GetTotalifeTime( GameObject _object )
	{
		float lifeTime = 0.0f;
		float tempLifeTime = 0.0f;
		
		ParticleSystem[] objectArray = GetParticleSystem( _object );
		
		if ( objectArray != null )
		{
			for ( int i = 0 ; i < objectArray.Length ; i++)
			{
				// Time until the last particle dies after emission ends: a duration of 2 and a
				// start lifetime of 1.5 give 3.5. The longest such value across all systems is
				// returned.
				tempLifeTime = objectArray[i].duration + objectArray[i].startLifetime;
				if ( tempLifeTime > lifeTime ) 
				{
					lifeTime = tempLifeTime;
				}
			}
		}

		return lifeTime;
	}
}
