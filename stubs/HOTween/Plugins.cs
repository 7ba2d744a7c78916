// Stand-in for the HOTween tween library's plug-ins (Holoville.HOTween.Plugins and .Plugins.Core):
// each plug-in moves some channels of a float, int, Vector2, Vector3 or Color value from a start to an
// end value, absolute or relative to the start, with its own ease or the tween's.
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		internal readonly EaseType? easeType;
		readonly object m_EndVal;
		readonly bool m_IsRelative;
		// The one channel moved (0 = x, 1 = y, 2 = z), or -1 for all of them.
		readonly int m_Channel;
		float[] m_Start;
		float[] m_End;

		internal ABSTweenPlugin(object p_endVal, EaseType? p_easeType, bool p_isRelative, int p_channel)
		{
			m_EndVal = p_endVal;
			easeType = p_easeType;
			m_IsRelative = p_isRelative;
			m_Channel = p_channel;
		}

		/// <summary>Takes the start from the current value and works out the end.</summary>
		internal void Startup(object _current)
		{
			m_Start = ToChannels(_current);
			m_End = (float[])m_Start.Clone();
			float[] end = ToChannels(m_EndVal);
			for (int i = 0; i < m_End.Length; ++i)
			{
				if (m_Channel >= 0 && i != m_Channel)
					continue;
				m_End[i] = end[m_Channel >= 0 ? 0 : i] + (m_IsRelative ? m_Start[i] : 0.0f);
			}
		}

		/// <summary>A From tween runs from the given values back to the current ones.</summary>
		internal void SwapForFrom()
		{
			float[] start = m_Start;
			m_Start = m_End;
			m_End = start;
		}

		/// <summary>The current value with the plug-in's channels set at the eased time.</summary>
		internal object Evaluate(object _current, float _easedTime)
		{
			float[] values = ToChannels(_current);
			for (int i = 0; i < values.Length; ++i)
			{
				if (m_Channel < 0 || i == m_Channel)
					values[i] = m_Start[i] + (m_End[i] - m_Start[i]) * _easedTime;
			}
			return FromChannels(values, _current);
		}

		static float[] ToChannels(object _value)
		{
			if (_value is float) return new float[] { (float)_value };
			if (_value is int) return new float[] { (int)_value };
			if (_value is Vector2) { Vector2 v = (Vector2)_value; return new float[] { v.x, v.y }; }
			if (_value is Vector3) { Vector3 v = (Vector3)_value; return new float[] { v.x, v.y, v.z }; }
			if (_value is Color) { Color c = (Color)_value; return new float[] { c.r, c.g, c.b, c.a }; }
			throw new NotSupportedException("HOTween cannot tween a " + (_value == null ? "null" : _value.GetType().Name));
		}

		static object FromChannels(float[] _values, object _like)
		{
			if (_like is float) return _values[0];
			if (_like is int) return (int)Math.Round(_values[0]);
			if (_like is Vector2) return new Vector2(_values[0], _values[1]);
			if (_like is Vector3) return new Vector3(_values[0], _values[1], _values[2]);
			return new Color(_values[0], _values[1], _values[2], _values[3]);
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	using Holoville.HOTween.Plugins.Core;

	/// <summary>A plain end value given to TweenParms.Prop, eased by the tween's ease.</summary>
	internal class PlugValue : ABSTweenPlugin
	{
		internal PlugValue(object p_endVal, bool p_isRelative) : base(p_endVal, null, p_isRelative, -1) { }
	}

	public class PlugVector3X : ABSTweenPlugin
	{
		public PlugVector3X(float p_endVal, EaseType p_easeType, bool p_isRelative) : base(p_endVal, p_easeType, p_isRelative, 0) { }
	}

	public class PlugVector3Z : ABSTweenPlugin
	{
		public PlugVector3Z(float p_endVal, EaseType p_easeType, bool p_isRelative) : base(p_endVal, p_easeType, p_isRelative, 2) { }
	}

	public class PlugColor : ABSTweenPlugin
	{
		public PlugColor(Color p_endVal) : base(p_endVal, null, false, -1) { }
	}

	public class PlugInt : ABSTweenPlugin
	{
		public PlugInt(int p_endVal, EaseType p_easeType, bool p_isRelative) : base(p_endVal, p_easeType, p_isRelative, -1) { }
	}
}
