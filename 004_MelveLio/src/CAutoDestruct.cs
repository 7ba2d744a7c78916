/*
 * Destroys its GameObject once a countdown has run out and no listed sprite or Animation is still
 * playing. Awake fills in any unset lifetime or lists from this object and its children, and
 * Update counts down every frame.
 */
using UnityEngine;

public class CAutoDestruct : MonoBehaviour {
	public float LifeTime;
	public tk2dAnimatedSprite[]  spriteAnimations;
	public Animation[]  Animations;

	void Awake()
	{
		// A LifeTime of exactly zero is replaced by the particle lifetime computed for this
		// object.
		if (LifeTime == 0f)
			LifeTime = CUnityUtils.ParticleGetTotaLifeTime (gameObject);

		if (spriteAnimations == null || spriteAnimations.Length == 0)
			spriteAnimations = gameObject.GetComponentsInChildren<tk2dAnimatedSprite> ();

		if (Animations == null || Animations.Length == 0)
			Animations = gameObject.GetComponentsInChildren<Animation> ();
	}

	void Update()
	{
		// Counting stops once below zero, so from then on destruction waits only on IsPlaying.
		if (LifeTime >= 0f)
			LifeTime -= Time.deltaTime;

		if (LifeTime < 0f && !IsPlaying())
			GameObject.Destroy( gameObject);
	}

	/// <summary>
	/// Any single playing sprite or Animation makes this true. A null list counts as not playing.
	/// </summary>
	bool  IsPlaying ()
	{
		bool result = false;	
		if(spriteAnimations != null)
		{
			foreach(tk2dAnimatedSprite spriteAnim in spriteAnimations
		      )
			{
				if(spriteAnim.Playing) 
					result = true;
			}
		}
		
		if(Animations != null)
		{
			foreach(Animation animation in Animations
			    )
			{
				if(animation.isPlaying) 
					result = true;
			}	
		}
		return result;
	}
	}
