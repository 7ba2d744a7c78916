// Stand-in for the HOTween tween library (Holoville.HOTween): a small working replacement. Tweens move
// the named properties or fields of their target (found by reflection) over the engine's frames, driven
// by a hidden updater object, with the library's easing curves, and call OnComplete when they end.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseOutQuad,
		EaseInBack,
		EaseOutBack,
		EaseOutBounce,
		EaseOutExpo
	}

	public interface IHOTweenComponent
	{
	}

	public class TweenEvent
	{
		readonly object[] m_Parms;

		internal TweenEvent(object[] _parms)
		{
			m_Parms = _parms;
		}

		/// <summary>The parameters given to OnComplete.</summary>
		public object[] parms { get { return m_Parms; } }
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> s_Tweens = new List<ABSTweenComponent>();
		static HOTweenComponent s_Updater;

		/// <summary>Creates the updater object; it lives on across level loads.</summary>
		public static void Init(bool permanentInstance)
		{
			EnsureUpdater();
		}

		static void EnsureUpdater()
		{
			if (s_Updater != null)
				return;
			// A destroyed updater took its running tweens with it.
			s_Tweens.Clear();
			GameObject go = new GameObject("HOTween");
			s_Updater = go.AddComponent<HOTweenComponent>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}

		internal static void Add(ABSTweenComponent _tween)
		{
			EnsureUpdater();
			s_Tweens.Add(_tween);
		}

		internal static void Remove(ABSTweenComponent _tween)
		{
			s_Tweens.Remove(_tween);
		}

		internal static void Update(float _deltaTime)
		{
			foreach (ABSTweenComponent tween in s_Tweens.ToArray())
			{
				if (!tween.IsDone && tween.Step(_deltaTime))
					tween.IsDone = true;
			}
			s_Tweens.RemoveAll(t => t.IsDone);
		}

		internal static void Clear(HOTweenComponent _updater)
		{
			if (ReferenceEquals(_updater, s_Updater))
				s_Tweens.Clear();
		}

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms, false);
			Add(tweener);
			return tweener;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal, bool p_isRelative, EaseType p_easeType, float p_delay)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal, p_isRelative).Ease(p_easeType).Delay(p_delay));
		}

		/// <summary>Tweens from the given values to the current ones; the target jumps to the start at once.</summary>
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms, true);
			Add(tweener);
			return tweener;
		}

		static List<ABSTweenComponent> Matching(object p_target)
		{
			ABSTweenComponent component = p_target as ABSTweenComponent;
			return s_Tweens.FindAll(t => !t.IsDone && (component != null ? t == component : t.HasTarget(p_target)));
		}

		/// <summary>Stops the given tween, or every tween of the given target, without callbacks.</summary>
		public static int Kill(object p_target)
		{
			List<ABSTweenComponent> found = Matching(p_target);
			foreach (ABSTweenComponent tween in found)
				tween.IsDone = true;
			s_Tweens.RemoveAll(t => t.IsDone);
			return found.Count;
		}

		/// <summary>Jumps the given tween, or every tween of the given target, to its end and calls OnComplete.</summary>
		public static int Complete(object p_target)
		{
			List<ABSTweenComponent> found = Matching(p_target);
			foreach (ABSTweenComponent tween in found)
			{
				if (!tween.IsDone)
				{
					tween.IsDone = true;
					tween.Finish();
				}
			}
			s_Tweens.RemoveAll(t => t.IsDone);
			return found.Count;
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}

	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal bool IsDone;

		/// <summary>Delay and playing time in seconds.</summary>
		internal abstract float Duration { get; }

		/// <summary>Advances by the time given; true when the tween has ended.</summary>
		internal abstract bool Step(float _deltaTime);

		/// <summary>Jumps to the end and calls the callbacks.</summary>
		internal abstract void Finish();

		internal virtual bool HasTarget(object _target)
		{
			return false;
		}
	}

	/// <summary>The hidden object that drives the tweens each frame.</summary>
	public class HOTweenComponent : MonoBehaviour
	{
		public void Update()
		{
			HOTween.Update(Time.deltaTime);
		}

		public void OnDestroy()
		{
			HOTween.Clear(this);
		}
	}
}
