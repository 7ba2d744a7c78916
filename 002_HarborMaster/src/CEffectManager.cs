using UnityEngine;

/// <summary>
/// Shows screen effects such as the fireworks after the tutorial.
/// </summary>
public class CEffectManager
{
	private const string FIREWORKS_PREFAB = "Effects/Fireworks";

	private static CEffectManager s_Instance = new CEffectManager();

	public static CEffectManager Instance
	{
		get { return s_Instance; }
	}

	public void ShowEffectFireworks()
	{
		GameObject prefab = Resources.Load(FIREWORKS_PREFAB) as GameObject;
		if (prefab == null)
		{
			CDralaviaDebug.LogWarning("CEffectManager: effect prefab not found: " + FIREWORKS_PREFAB);
			return;
		}
		GameObject.Instantiate(prefab);
	}
}
