/*
 * Unity component that forwards its frame, quit, gizmo, focus and pause callbacks to the
 * CDralaviaMasterManager singleton; DontDestroyOnLoad keeps it alive across scene loads, so
 * managers keep updating after a scene change.
 */
using UnityEngine;

public class CDralaviaMasterManagerUpdater : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        CDralaviaMasterManager.Instance.OnUpdate();
    }

    void LateUpdate()
    {
        CDralaviaMasterManager.Instance.OnLateUpdate();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnApplicationQuit()
    {
        string log = "OnApplicationQuit received!";
        CDralaviaDebug.LogWarning( log );
        CDralaviaMasterManager.Instance.OnApplicationQuit();
    }
	
	void OnDrawGizmos()
	{
        CDralaviaMasterManager.Instance.OnDrawGizmos();
	}

    /// <summary>
    /// Handled here alone and not passed to managers: unused assets are unloaded and a full garbage
    /// collection is forced.
    /// </summary>
    public void LowMemoryWarning(string _AppleSuxxBigTime)
    {
        string log = "LowMemoryWarning received!";
        CDralaviaDebug.LogWarning( log );
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        string log2 = "Called Resources.UnloadUnusedAssets()";
        CDralaviaDebug.LogWarning( log2 );
    }

    public void OnApplicationFocus(bool pauseStatus)
    {
        // The value received here is the focus state despite its parameter name.
        CDralaviaMasterManager.Instance.OnApplicationFocus(pauseStatus);
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        CDralaviaMasterManager.Instance.OnApplicationPause(pauseStatus);
    }
}
