// Stand-in for the HOTween tween library (Holoville.HOTween): TweenParms, Tweener and Sequence of the
// small working replacement, with the library's easing curves.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, ABSTweenPlugin>> props = new List<KeyValuePair<string, ABSTweenPlugin>>();
		internal float delay;
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public TweenParms Prop(string p_propName, ABSTweenPlugin p_plugin)
		{
			props.Add(new KeyValuePair<string, ABSTweenPlugin>(p_propName, p_plugin));
			return this;
		}

		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			ABSTweenPlugin plugin = p_endVal as ABSTweenPlugin;
			return Prop(p_propName, plugin ?? new PlugValue(p_endVal, p_isRelative));
		}

		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		/// <summary>The ease of the properties whose plug-in names none.</summary>
		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}
	}

	public class Tweener : ABSTweenComponent
	{
		sealed class Channel
		{
			public PropertyInfo property;
			public FieldInfo field;
			public ABSTweenPlugin plugin;

			public object Get(object _target) { return property != null ? property.GetValue(_target, null) : field.GetValue(_target); }

			public void Set(object _target, object _value)
			{
				if (property != null) property.SetValue(_target, _value, null);
				else field.SetValue(_target, _value);
			}
		}

		readonly object m_Target;
		readonly float m_Duration;
		readonly TweenParms m_Parms;
		readonly List<Channel> m_Channels = new List<Channel>();
		float m_Elapsed;
		bool m_Started;

		internal Tweener(object _target, float _duration, TweenParms _parms, bool _isFrom)
		{
			m_Target = _target;
			m_Duration = _duration;
			m_Parms = _parms;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (KeyValuePair<string, ABSTweenPlugin> prop in _parms.props)
			{
				Channel channel = new Channel();
				channel.property = _target.GetType().GetProperty(prop.Key, flags);
				if (channel.property == null)
					channel.field = _target.GetType().GetField(prop.Key, flags);
				if (channel.property == null && channel.field == null)
				{
					Debug.LogWarning("HOTween: " + _target.GetType().Name + " has no property or field " + prop.Key);
					continue;
				}
				channel.plugin = prop.Value;
				m_Channels.Add(channel);
			}
			if (_isFrom)
			{
				// A From tween takes its values at once and puts the target at the start.
				Startup();
				foreach (Channel channel in m_Channels)
					channel.plugin.SwapForFrom();
				Apply(0.0f);
			}
		}

		internal override float Duration { get { return m_Parms.delay + m_Duration; } }

		/// <summary>The object whose properties are tweened.</summary>
		public object target { get { return m_Target; } }

		internal override bool HasTarget(object _target)
		{
			return ReferenceEquals(m_Target, _target);
		}

		void Startup()
		{
			if (m_Started)
				return;
			m_Started = true;
			foreach (Channel channel in m_Channels)
				channel.plugin.Startup(channel.Get(m_Target));
		}

		bool TargetDestroyed()
		{
			UnityEngine.Object unityObject = m_Target as UnityEngine.Object;
			return !ReferenceEquals(unityObject, null) && unityObject == null;
		}

		void Apply(float _time)
		{
			foreach (Channel channel in m_Channels)
			{
				EaseType ease = channel.plugin.easeType ?? m_Parms.easeType;
				channel.Set(m_Target, channel.plugin.Evaluate(channel.Get(m_Target), Easing.Apply(ease, _time)));
			}
		}

		internal override bool Step(float _deltaTime)
		{
			// Tweens of a destroyed object end without callbacks.
			if (TargetDestroyed())
				return true;
			m_Elapsed += _deltaTime;
			if (m_Elapsed < m_Parms.delay)
				return false;
			Startup();
			float time = m_Duration > 0.0f ? Mathf.Clamp01((m_Elapsed - m_Parms.delay) / m_Duration) : 1.0f;
			Apply(time);
			if (time < 1.0f)
				return false;
			CallOnComplete();
			return true;
		}

		internal override void Finish()
		{
			if (TargetDestroyed())
				return;
			Startup();
			Apply(1.0f);
			CallOnComplete();
		}

		void CallOnComplete()
		{
			if (m_Parms.onComplete != null)
				m_Parms.onComplete();
			if (m_Parms.onCompleteWParms != null)
				m_Parms.onCompleteWParms(new TweenEvent(m_Parms.onCompleteParms ?? new object[0]));
		}
	}

	/// <summary>Plays its tweens one after the other once Play is called.</summary>
	public class Sequence : ABSTweenComponent
	{
		readonly List<ABSTweenComponent> m_Items = new List<ABSTweenComponent>();
		int m_Current;
		bool m_Playing;
		float m_Duration;

		internal override float Duration { get { return m_Duration; } }

		/// <summary>Takes the tween over from the running ones; it plays when its turn comes.</summary>
		public float Append(IHOTweenComponent p_twMember)
		{
			ABSTweenComponent item = (ABSTweenComponent)p_twMember;
			HOTween.Remove(item);
			m_Items.Add(item);
			m_Duration += item.Duration;
			return m_Duration;
		}

		public void Play()
		{
			if (m_Playing)
				return;
			m_Playing = true;
			HOTween.Add(this);
		}

		/// <summary>
		/// In this stub, a member that ends during a frame drops the time left over, and the next
		/// member only starts on the following frame. HOTween instead places the members of a
		/// Sequence on a single timeline, so the next member goes on from that point in time.
		/// </summary>
		internal override bool Step(float _deltaTime)
		{
			if (m_Current < m_Items.Count && m_Items[m_Current].Step(_deltaTime))
				++m_Current;
			return m_Current >= m_Items.Count;
		}

		internal override void Finish()
		{
			for (; m_Current < m_Items.Count; ++m_Current)
				m_Items[m_Current].Finish();
		}
	}

	/// <summary>The library's easing curves, t running from 0 to 1.</summary>
	static class Easing
	{
		const float Back = 1.70158f;

		internal static float Apply(EaseType _ease, float t)
		{
			switch (_ease)
			{
				case EaseType.EaseOutQuad:
					return -t * (t - 2.0f);
				case EaseType.EaseInBack:
					return t * t * ((Back + 1.0f) * t - Back);
				case EaseType.EaseOutBack:
					t -= 1.0f;
					return t * t * ((Back + 1.0f) * t + Back) + 1.0f;
				case EaseType.EaseOutBounce:
					if (t < 1.0f / 2.75f) return 7.5625f * t * t;
					if (t < 2.0f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				case EaseType.EaseOutExpo:
					return t >= 1.0f ? 1.0f : 1.0f - (float)Math.Pow(2.0, -10.0 * t);
				default:
					return t;
			}
		}
	}
}
