/*
 * Keeps a single registered screen manager that creates its CLogicGui on the first AddScreen call
 * and forwards each manager update to it; until a screen is added, updates do nothing.
 */
using UnityEngine;

public class CScreenManager : CDralaviaManagerBase 
{
	// ===[ STATIC ]===
	private static CScreenManager sScreenManager;

	// ===[ MEMBER ]===
	private CLogicGui				mLogicGUI;

	// ===[ PROPERTIES ]===
	public static CScreenManager Instance
	{
		get { return sScreenManager; }
	}


	// ===[ IDralaviaManager ]===
	protected override void OnAddManager()
	{
		// Registration starts without a GUI and drops any earlier one.
		mLogicGUI = null;
		sScreenManager = this;

	}

	protected override void OnRemoveManager()
	{

		sScreenManager = null;
	}
	

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		if (mLogicGUI != null)
		{
			mLogicGUI.OnUpdate();
		}
	}

	public void AddScreen(CGuiScreen _Screen)
	{
		if (mLogicGUI == null)
		{
			mLogicGUI = new CLogicGui();
		}

		mLogicGUI.AddGuiScreen(_Screen);
	}
}
