/// <summary>
/// Log categories, combined as flags in CDralaviaDebug.LogFilter. LOGIC and NORMAL are the
/// upper-case spellings some callers use for Logic and Default.
/// </summary>
[System.Flags]
public enum CDralaviaLogType
{
	Default = 1 << 0,
	Editor = 1 << 1,
	GUI = 1 << 2,
	Communication = 1 << 3,
	Sound = 1 << 4,
	Match = 1 << 5,
	AI = 1 << 6,
	Facebook = 1 << 7,
	IO = 1 << 8,
	Logic = 1 << 9,
	Mail = 1 << 10,
	AssetProcessor = 1 << 11,
	Memory = 1 << 12,
	Tk2d = 1 << 13,
	Entity = 1 << 14,
	Framework = 1 << 15,
	CCamera = 1 << 16,
	CLogInputManager = 1 << 17,
	CLogLogicManager = 1 << 18,
	LOG_DOWNLOAD = 1 << 19,
	LOGIC = Logic,
	NORMAL = Default
}

/// <summary>
/// Log levels, tested as flags by CDralaviaDebug.Log.
/// </summary>
[System.Flags]
public enum CDralaviaLogLevel
{
	Debug = 1 << 0,
	Warning = 1 << 1,
	Error = 1 << 2
}
