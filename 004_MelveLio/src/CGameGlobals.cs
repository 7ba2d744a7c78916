/*
 * Holds the game's shared settings as class-level constants and static fields, so callers read
 * them directly and never create an instance. They cover build flags, camera tuning, draw depths,
 * frame-rate and effect-quality limits, input names and GameObject names. Constants are copied
 * into calling code when it is compiled, while the static fields can be changed at runtime.
 * ArenaSize is the one derived value: it is computed once, when the type is initialised, from the
 * pixel dimensions and pixelPerUnit.
 */
using UnityEngine;

public class CGameGlobals
{
	// -----------------
	// Build spezifische
	// -----------------
	public static bool BuildVersionDRALAVIA = true;
	/// <summary>
	/// Being const, changing this or any other constant here takes effect in callers only after
	/// they are recompiled.
	/// </summary>
	public const bool DevVersion = true;
	public const string CoreDefinition = "DRALAVIACore";
	public const string CannonCrackerDefinition = "IASCC";

	// ------------
	// Configuratio
	// ------------
	public static float GUIScreenFactor = 1.0f;
	/// <summary>
	/// Unlike the const values, these static configuration fields can be reassigned at runtime, and
	/// every reader sees the new value.
	/// </summary>
	public static float GUITextFactor = 1.0f;
	public static bool cameraSmoothOption = true;
	public static bool cameraYFix = false;
	public static float cameraOrthoSnapArea = 15f;

	// -------------
	// Border values
	// -------------
	public const float yTotalMax = 5.0f;
	public const float yTotalMin = -3.0f;
	public const float yTouchBorder = 100.0f;

	// ---------
	// Pics/Unit
	// ---------
	public static float pixelPerUnit = 7.68f;

	// -----------------
	// Arena preparation
	// -----------------
	public const uint ResolutionLowScreenX = 480;
	public const uint ResolutionLowScreenY = 320;
	public const uint ResolutionMiddleScreenX = 1400;
	public const uint ResolutionMiddleScreenY = 1100;

	public const string QualityLevelMobileGood = "MobileGood";
	public const string QualityLevelMobileSimple = "MobileSimple";
	public const string QualityLevelMobileFast = "MobileFast"; 




	/// <summary>
	/// Arena extent in pixels; ArenaSize divides both values by pixelPerUnit to get world units.
	/// </summary>
	public const float PixelXArena = 1928.5f;
	public const float PixelYArena = 1444.0f;
	/// <summary>
	/// Static initialisers run in declaration order, so pixelPerUnit is already 7.68 here, giving
	/// about (251.11, 188.02). Changing pixelPerUnit later does not recompute this value.
	/// </summary>
	public static Vector2 ArenaSize = new Vector2((PixelXArena / pixelPerUnit), (PixelYArena / pixelPerUnit));
	public static Vector2 ArenaPos = Vector2.zero;
	public const float screenAspectRatioNormal = 4.0f / 3.0f;

	/// <summary>
	/// Always divides the larger screen side by the smaller, so the result is at least 1 in either
	/// orientation. For example, 1920x1080 and 1080x1920 both give about 1.78, and a square screen
	/// takes the else branch and gives 1.
	/// </summary>
	public static float screenAspectRatio
	{
		get
		{
			if (Screen.width > Screen.height)
			{
				return (float)Screen.width / Screen.height;
			}
			else
			{
				return (float)Screen.height / Screen.width;
			}
		}
	}

	// -------
	// Cameras
	// -------
	public const float cameraZoomDeltaTimeMultiplicator = 500.0f;
	public const float OrthoSizeBorder = 1.0f;
	public const float cameraMaxZoom = 1.0f;
	public const float cameraSmoothZoomMultiplicator = 250.0f;
	public const float cameraSmoothZoomPositionMultiplicator = 400.0f;
	public const float cameraSmoothPositionMultiplicator = 300.0f;
	public const float parallaxLayerSpeedRelationFg = 1.100f;
	public const float parallaxLayerSpeedRelationBg = 0.100f;

	/// <summary>
	/// GUI depths sit outside the world-layer range on both sides, giving the full order -10 &lt;
	/// -9 &lt; -5 &lt; -4 &lt; -3 &lt; 3 &lt; 4 &lt; 5 &lt; 9 &lt; 10.
	/// </summary>
	public const int DepthGUIForegroundLayer1 = -10;
	public const int DepthGUIForegroundLayer2 = -9;
	public const int DepthGUIBackgroundLayer1 = 9;
	public const int DepthGUIBackgroundLayer2 = 10;

	public const int DepthForegroundLayer1 = -5;
	public const int DepthForegroundLayer2 = -4;
	public const int DepthForegroundLayer3 = -3;
	public const int DepthBackgroundLayer1 = 3;
	public const int DepthBackgroundLayer2 = 4;
	public const int DepthBackgroundLayer3 = 5;

	/// <summary>
	/// The frame-rate limits rise as 15 &lt; 30 &lt; 60.
	/// </summary>
	public const float FpsTimerDefaultValue = 5.0f;
	public const int FpsMinValue = 15;
	public const int FpsRefValue = 30;
	public const int FpsMaxValue = 60;

	/// <summary>
	/// The minimum effect-quality thresholds rise with priority, as 0.0 &lt; 0.33 &lt; 0.5, and all
	/// stay within the maximum of 1.0.
	/// </summary>
	public const float EffectQualityMinValueLowPrioEffects = 0.0f;
	public const float EffectQualityMinValueNormalPrioEffects = 0.33f;
	public const float EffectQualityMinValueHighPrioEffects = 0.5f;
	public const float EffectQualityMaxValue = 1.0f;

	// Overall performance index
	public static float PerformanceIndexMin = 0.5f;
	public static float PerformanceIndexRef = 1.0f;

	// --------------
	// Input Settings
	// --------------
	public const string InputDefinitionFire = "Fire1";
	public const string InputMouseScrollWheel = "Mouse ScrollWheel";
	public const string InputButtonClick = "Fire1";
	public const KeyCode KEY_BACK = KeyCode.Tab;

	public const float InputZoomCalcFaktor = 0.5f;
	public const float InputZoomBrowserMultiplicator = 100.0f;
	public const float InputScrollMinValue = 0.05f;
	public const float InputScrollAccelerationMinValue = 0.1f;
	public const float InputMouseScrollCalcFaktor = 1.0f;
	public static float InputTouchScrollCalcFaktor = 18.0f;
	public static float InputAccelerationScrollCalcFaktor = 10.0f;

	/// <summary>
	/// Zeit in Sekunden, die ein neuer GUI-Text auf dem Bildschirm feststehend angezeigt wird.
	/// </summary>
	public static float GUIAliveTimeStdText = 3.0f;
	/// <summary>
	/// Zeit in Sekunden, die ein bewegter GUI-Text auf dem Bildschirm angezeigt wird.
	/// </summary>
	public static float GUIAliveTimeMovedText = 3.0f;

	public const int gatewayPluginID = 101;
	public const int gamePluginID = 102;
	public const int chatPluginID = 103;

	/// <summary>
	/// These are mutable static strings, not constants, so code can rename them at runtime.
	/// </summary>
	public static string NameGameObjectDBManager = "DBManager";
	public static string NameGameObjectGuiManager = "GuiManager";
	public static string NameGameObjectSceneManager = "SceneManager";
	public static string NameGameObjectSceneInit = "SceneINIT";
	public static string NameGameObjectSceneControl = "SceneControl";
	public static string NameGameObjectSoundManager = "SoundManager";
	public static string NameGameObjectUserManager = "UserManager";
	public static string NameGameObjectDevManager = "DevManager";
	public static string NameGameObjectGameInit = "GameINIT";
	public static string NameGameObjectGameManager = "GameManager";
	public static string NameGameObjectInputManager = "InputManager";

	public static string sceneNameMenu = "Menu";
}
