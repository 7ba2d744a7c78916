/*
 * Picks one name from a serialized list of sound prefab names, by index or at random, and passes
 * it to the audio manager. Stop asks the manager to stop every name in the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRandomAudio : MonoBehaviour 
{
    [SerializeField] private List<string> m_SoundPrefabNames = new List<string>();

    public List<string> SoundPrefabNames 
    {
        get { return m_SoundPrefabNames; }
        set { m_SoundPrefabNames = value; }
    }

    public void
    Play
    (
        int 	_Idx,
        PlayType _PlayType,
        float 	_Delay
    )
    {
        if (m_SoundPrefabNames.Count == 0)
            return;

        int idx = _Idx;
        // Any out-of-range index, e.g. -1, selects a random entry. The integer Random.Range
        // excludes its upper bound.
        if (idx < 0 || idx >= m_SoundPrefabNames.Count)
            idx = Random.Range (0, m_SoundPrefabNames.Count);

			
		CDralaviaDebug.LogWarning("Playing Random audio: " + m_SoundPrefabNames[idx] + " NumElements: " + m_SoundPrefabNames.Count);

        CAudioManager.Instance.Play(m_SoundPrefabNames[idx], _PlayType, _Delay);

    }

    public void
    Stop
    (
    )
    {
        for (int idx = 0; idx < m_SoundPrefabNames.Count; ++idx)
        {
            CAudioManager.Instance.Stop(m_SoundPrefabNames[idx], false, false);
        }
    }
}
