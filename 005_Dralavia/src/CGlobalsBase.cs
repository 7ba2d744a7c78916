/*
 * Collects compile-time game settings as constants and hands out layout layers 16 to 30 from a
 * static lock table, one holder per layer until it is freed.
 */
using System.Runtime.CompilerServices;

public class CGlobalsBase
{
    // public
    public const bool KGF_Debug_Console = true;
    public const bool KGF_Debug_AdminMenu = true;
    public const bool KGF_Debug_InstantLogin = false;
    public const int TargetScreenX = 1024;
    public const int TargetScreenY = 768;
    public const int SCREEN_DARKEN_TIMEOUT = 300;
    public const float TargetOrthoSize = 100;
    public const float OrthoSizeNormal = 125;
    public const float CameraDepthGame = -5.0f;
    public const float GUIOrthoSize = 384.0f;
    public const float TargetPhysicsDepth = 0.5f;
    public const int MaxTextureSize = 2048;
    public const float LayoutCameraDepthDefault = 20;

	public const string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
	public const string androidAppId = "YOUR_ANDROID_APP_ID";
	public const string paymentRCPackageNameTemplate = ".test1.rcpackage";

	//private
    private static bool[] m_abLockedLayoutLayer = new bool[16];

    // GetLock
    public static int GetAndLockLayoutLayer()
    {
        // Layers 16 to 30 map to slots 0 to 14; the first unlocked layer is taken, so on a fresh
        // start the first call returns 16 and the second returns 17.
        for(int _Count=16;_Count<=30;_Count++)
            if (m_abLockedLayoutLayer[(_Count - 16)] == false)
            {
                m_abLockedLayoutLayer[(_Count - 16)] = true;
                return _Count;
            }

        CDralaviaDebug.LogError("No more layout layers available");
        // Returned after logging when all fifteen layers are taken; 31 is never marked locked, so
        // freeing it only logs.
        return 31;
    }

    public static void FreeLockedLayoutLayer(int _Layer)
    {
        if(_Layer>=16 && _Layer<=30 &&  m_abLockedLayoutLayer[(_Layer-16)])
            m_abLockedLayoutLayer[(_Layer - 16)] = false;
        else
        {
            CDralaviaDebug.LogError("Layout Layer " + _Layer + " is not locked at this time or an invalid layer!");
        }
    }

    public static int ConvertLayerToMask(int _iLayer)
    {
        // Example: layer 16 gives 65536; layer 31 sets the sign bit and gives int.MinValue.
        return 1 << _iLayer;
    }
}
