// Stand-in for the KGF (Kolmich Game Framework) debug module, a Unity asset not shipped with the
// project: only the members the parts call. KGFDebug.AddLogDelayed feeds KGF's in-game log
// window, which the stand-in does not have, so it keeps nothing; CDralaviaDebug writes the console
// itself. KGFDebugGUI.itsInstance stays null, as no debug GUI is created.

public enum KGFeDebugLevel
{
	eDebug,
	eInfo,
	eWarning,
	eError,
	eFatal
}

public static class KGFDebug
{
	public static void AddLogDelayed(KGFeDebugLevel theLevel, string theMessage, string theCategory)
	{
	}
}

public class KGFDebugGUI
{
	public class KGFDataModuleGUILogger
	{
		public bool itsVisible;
	}

	public static KGFDebugGUI itsInstance;

	public KGFDataModuleGUILogger itsDataModuleGUILogger = new KGFDataModuleGUILogger();
}
