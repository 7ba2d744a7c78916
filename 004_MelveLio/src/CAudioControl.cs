using UnityEngine;



/// <summary>
/// This class provides some CAudioManager methods via SendMessages, so that they
/// can be attached to  buttons in the Unity Editor directly.
/// </summary>
[AddComponentMenu("DRALAVIAEffects/AudioControl")]
public class CAudioControl : MonoBehaviour
{
	public virtual void PlayAudioLoop(string _audioname)
	{
		PlayAudio(_audioname, PlayType.Loop);
	}
	public virtual void PlayAudioOnce(string _audioname)
	{
		PlayAudio(_audioname, PlayType.Once);
	}
	/// <summary>
	/// PlayType is passed through unchanged; Loop and Once both go through CAudioManager.Play.
	/// </summary>
	public virtual void PlayAudio(string _audioname, PlayType _playType)
	{
		// Does nothing when no manager has been added yet, so button handlers can run in scenes
		// without a CAudioManager.
		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(_audioname, _playType);
		}
	}
	public virtual void StopAudio(string _audioname, PlayType _playType)
	{
		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Stop(_audioname);
		}
	}
}
