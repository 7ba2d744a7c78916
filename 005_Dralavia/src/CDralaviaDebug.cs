/*
 * Routes log messages to listeners, a per-level type filter, the KGFDebug delayed log and a
 * console. Each Log call first passes the message to every registered listener. It then drops the
 * message if its type is not enabled for its level. Otherwise it hands the message to KGFDebug and
 * prints it, either to Unity's console or to standard output. LogInfo and LogFatal skip the
 * listeners, the filter and the console, and go only to KGFDebug. Listeners are added and removed
 * through two synchronized methods, and Assert throws on a false condition.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using System;

public class CDralaviaDebug
{
	/// <summary>
	/// Maps each level to a bitmask of log types; a message is printed only if its type shares a
	/// bit with its level's mask. The level passed to Log must be a key here, or the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public static Dictionary<CDralaviaLogLevel, CDralaviaLogType> LogFilter = new Dictionary<CDralaviaLogLevel, CDralaviaLogType>
	{
		{ CDralaviaLogLevel.Debug, CDralaviaLogType.Default|CDralaviaLogType.Editor|CDralaviaLogType.GUI|CDralaviaLogType.Communication|CDralaviaLogType.Sound|CDralaviaLogType.Match|CDralaviaLogType.AI|CDralaviaLogType.Facebook|CDralaviaLogType.IO|CDralaviaLogType.Logic|CDralaviaLogType.Mail|CDralaviaLogType.AssetProcessor|CDralaviaLogType.Memory|CDralaviaLogType.Tk2d|CDralaviaLogType.Entity },
		{ CDralaviaLogLevel.Warning, CDralaviaLogType.Default|CDralaviaLogType.Editor|CDralaviaLogType.GUI|CDralaviaLogType.Communication|CDralaviaLogType.Sound|CDralaviaLogType.Match|CDralaviaLogType.AI|CDralaviaLogType.Facebook|CDralaviaLogType.IO|CDralaviaLogType.Logic|CDralaviaLogType.Mail|CDralaviaLogType.AssetProcessor|CDralaviaLogType.Memory|CDralaviaLogType.Tk2d|CDralaviaLogType.Entity },
		{ CDralaviaLogLevel.Error, CDralaviaLogType.Default|CDralaviaLogType.Editor|CDralaviaLogType.GUI|CDralaviaLogType.Communication|CDralaviaLogType.Sound|CDralaviaLogType.Match|CDralaviaLogType.AI|CDralaviaLogType.Facebook|CDralaviaLogType.IO|CDralaviaLogType.Logic|CDralaviaLogType.Mail|CDralaviaLogType.AssetProcessor|CDralaviaLogType.Memory|CDralaviaLogType.Tk2d|CDralaviaLogType.Entity },
	};

	public delegate void OnLogDelegate(object obj, CDralaviaLogType logType, CDralaviaLogLevel logLevel);

	#region ProxyToUnityDebug

	public static void Log(object _Obj, CDralaviaLogType type, CDralaviaLogLevel level)
	{
		// Listeners are notified before the filter is checked, so they also receive messages the
		// filter later drops.
		if (onLog != null)
		{
			onLog(_Obj, type, level);
		}

		// Example: if the Warning mask lacked Sound, LogWarning("x", CDralaviaLogType.Sound) would
		// still reach the listeners but would not reach KGFDebug or any console.
		if ((LogFilter[level] & type) == 0)
		{
			return;
		}

		// {0,-15} left-aligns the type name in a 15-character field, so a message of type IO
		// appears as "[IO             ] text". A null _Obj throws here, after the listeners have
		// already been called.
		string format = string.Format("[{0,-15}] {1}", type, _Obj.ToString());
		// Level bits are tested in the order Debug, Warning, Error, and only the first matching
		// branch runs.
		if ((level & CDralaviaLogLevel.Debug) == CDralaviaLogLevel.Debug)
		{
			KGFDebug.AddLogDelayed(KGFeDebugLevel.eDebug, _Obj.ToString(), type.ToString());

			// The editor and iPhone players use Unity's console, which keeps the severity. Other
			// players write plain text to standard output, so warnings and errors get a text
			// prefix instead.
			if (CDralaviaAppInfo.IsInEditor() || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				UnityEngine.Debug.Log(format);
			}
			else
			{
				System.Console.Out.WriteLine(format);
			}
		}
		else if ((level & CDralaviaLogLevel.Warning) == CDralaviaLogLevel.Warning)
		{
			KGFDebug.AddLogDelayed(KGFeDebugLevel.eWarning, _Obj.ToString(), type.ToString());

			if (CDralaviaAppInfo.IsInEditor() || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				UnityEngine.Debug.LogWarning(format);
			}
			else
			{
				System.Console.Out.WriteLine("WARNING: " + format);
			}
		}
		else if ((level & CDralaviaLogLevel.Error) == CDralaviaLogLevel.Error)
		{
			KGFDebug.AddLogDelayed(KGFeDebugLevel.eError, _Obj.ToString(), type.ToString());

			if (CDralaviaAppInfo.IsInEditor() || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				UnityEngine.Debug.LogError(format);
			}
			else
			{
				System.Console.Out.WriteLine("ERROR: " + format);
			}
		}
	}

	/// <summary>
	/// These overloads fill in the Default type and/or the Debug level, then go through the full
	/// Log path.
	/// </summary>
	public static void Log(object _Obj, CDralaviaLogType type)
	{
		Log(_Obj, type, CDralaviaLogLevel.Debug);
	}

	public static void Log(object _Obj)
	{
		Log(_Obj, CDralaviaLogType.Default, CDralaviaLogLevel.Debug);
	}

	public static void LogError(object _Obj, CDralaviaLogType type)
	{
		Log(_Obj, type, CDralaviaLogLevel.Error);
	}

	public static void LogError(object _Obj)
	{
		Log(_Obj, CDralaviaLogType.Default, CDralaviaLogLevel.Error);
	}

	public static void LogWarning(object _Obj, CDralaviaLogType type)
	{
		Log(_Obj, type, CDralaviaLogLevel.Warning);
	}

	public static void LogWarning(object _Obj)
	{
		Log(_Obj, CDralaviaLogType.Default, CDralaviaLogLevel.Warning);
	}

	// NOTE - For LogInfo no LogCallback will be invoked !!
	public static void LogInfo(object _Obj, CDralaviaLogType type)
	{
		KGFDebug.AddLogDelayed(KGFeDebugLevel.eInfo, _Obj.ToString(), type.ToString());
	}

	public static void LogInfo(object _Obj)
	{
		LogInfo(_Obj, CDralaviaLogType.Default);
	}

	/// <summary>
	/// Like LogInfo, a fatal message goes only to KGFDebug: no listener, no LogFilter check and no
	/// console output.
	/// </summary>
	public static void LogFatal(object _Obj, CDralaviaLogType type)
	{
		KGFDebug.AddLogDelayed(KGFeDebugLevel.eFatal, _Obj.ToString(), type.ToString());
	}

	public static void LogFatal(object _Obj)
	{
		LogFatal(_Obj, CDralaviaLogType.Default);
	}

	#endregion

	/// <summary>
	/// This is a plain method, so the check and the throw happen in every build. A null or empty
	/// message is replaced by a fixed placeholder text.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			throw new AssertionFailedException("Assertion failed: " + (string.IsNullOrEmpty(message) ? "No detail message was given" : message));
		}
	}

	public static void Assert(bool condition)
	{
		Assert(condition, string.Empty);
	}

	// delegates
	static private event OnLogDelegate onLog;

	#region public external interface

	/**
     * \brief Add _LogDelegate to OnLog delegate
     * @param _LogDelegate Function to assign
     */
	[MethodImpl(MethodImplOptions.Synchronized)]
	public static void AddLogEvent(OnLogDelegate _LogDelegate)
	{
		// Removing before adding keeps registration idempotent: calling AddLogEvent(f) twice
		// leaves f in the list once. Removing a delegate that is absent changes nothing.
		onLog -= _LogDelegate;
		onLog += _LogDelegate;
	}

	/**
     * \brief Remove _LogDelegate from OnLog delegate
     * @param _LogDelegate Function to remove
     */
	[MethodImpl(MethodImplOptions.Synchronized)]
	public static void RemoveLogEvent(OnLogDelegate _LogDelegate)
	{
		onLog -= _LogDelegate;
	}

	#endregion
}
