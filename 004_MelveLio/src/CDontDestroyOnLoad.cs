using UnityEngine;

// 씬이 변경될 때 파괴되지 않도록 함.
[AddComponentMenu("DRALAVIACore/CDontDestroyOnLoad")]
public class CDontDestroyOnLoad : MonoBehaviour 
{
    /// <summary>
    /// Keeps this object alive across scene loads.
    /// </summary>
    public void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
