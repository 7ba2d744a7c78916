using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls an action one frame later, so that an answer built at once still reaches its caller
/// asynchronously, as a real request would.
/// </summary>
public static class CTweenUtils
{
	private static CDelayedCallRunner s_Runner;

	public static void CallDelayed(Action _action)
	{
		if (s_Runner == null)
		{
			GameObject runnerObject = new GameObject(CUtils.GetSystemStringPrefix("DelayedCallRunner"));
			GameObject.DontDestroyOnLoad(runnerObject);
			s_Runner = runnerObject.AddComponent<CDelayedCallRunner>();
		}
		s_Runner.Add(_action);
	}

	/// <summary>
	/// Runs the actions queued up to the last frame; actions queued while running wait for the
	/// next frame.
	/// </summary>
	public class CDelayedCallRunner : MonoBehaviour
	{
		private List<Action> m_Pending = new List<Action>();

		public void Add(Action _action)
		{
			m_Pending.Add(_action);
		}

		private void Update()
		{
			List<Action> due = m_Pending;
			m_Pending = new List<Action>();
			for (int i = 0; i < due.Count; i++)
			{
				due[i]();
			}
		}
	}
}
