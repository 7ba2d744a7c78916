/*
 * Routes single-argument calls to the CAudioManager singleton to play, stop and fade sounds and
 * random-variant containers, doing nothing when no manager instance exists. Every method takes one
 * string or float, the form Unity animation events can call by name. The three crossfade methods
 * share one piece of state, the name of the sound last started through them. Each of them fades
 * that sound out and fades the new one in. All fades use one shared duration, which
 * AudioManager_SetFadeDuration changes for later calls.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIA AnimationEvents/DefaultEvents (Sound)")]
public class CDralaviaAnimationDefaultEvents : MonoBehaviour
{
    /// <summary>
    /// Last sound started by a crossfade method; empty means none, so nothing is faded out.
    /// Example: crossfade "A" then "B" fades A out over 1s, fades B in, and stores "B". Nothing in
    /// the shown code clears it.
    /// </summary>
    private string m_AudioCurrentCrossFade = string.Empty;
    /// <summary>
    /// Seconds used by every fade in this class; the default is 1.
    /// </summary>
    private float m_AudioFadeDuration = 1.0f;

    private void AudioManager_PlaySound(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(_SoundName);
        }
    }
    private void AudioManager_PlaySoundLooped(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(_SoundName, PlayType.Loop);
        }
    }
    private void AudioManager_StopSound(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Stop(_SoundName);
        }
    }
    private void AudioManager_PlayAndPrepareSoundForCrossFade(string _SoundName)
    {
        // Repeating the current crossfade name is a no-op, so the same sound is not restarted
        // while it is current.
        if(CAudioManager.Instance != null && m_AudioCurrentCrossFade != _SoundName)
        {
            if(m_AudioCurrentCrossFade != string.Empty)
            {
                CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
            }
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
            m_AudioCurrentCrossFade = _SoundName;
        }
    }
    private void AudioManager_PlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
    {
        if(CAudioManager.Instance != null && m_AudioCurrentCrossFade != _SoundName)
        {
            if(m_AudioCurrentCrossFade != string.Empty)
            {
                CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
            }
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
            m_AudioCurrentCrossFade = _SoundName;
        }
    }
    /// <summary>
    /// Same as the looped crossfade above, except _SoundName is stopped before it is faded in
    /// again.
    /// </summary>
    private void AudioManager_RePlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
    {
        if(CAudioManager.Instance != null && m_AudioCurrentCrossFade != _SoundName)
        {
            if(m_AudioCurrentCrossFade != string.Empty)
            {
                CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
            }
            CAudioManager.Instance.Stop(_SoundName);
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
            m_AudioCurrentCrossFade = _SoundName;
        }
    }
    private void AudioManager_PlayAndFadeIn(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
        }
    }
    private void AudioManager_PlayLoopedAndFadeIn(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
        }
    }
    /// <summary>
    /// This does not reset m_AudioCurrentCrossFade, so a later crossfade call with that same name
    /// is still skipped.
    /// </summary>
    private void AudioManager_FadeOut(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Fade(_SoundName, this.m_AudioFadeDuration, FadeType.OUT);
        }
    }
    /// <summary>
    /// No range check; the value is used as given by every later fade call.
    /// </summary>
    private void AudioManager_SetFadeDuration(float _FadeDuration)
    {
        this.m_AudioFadeDuration = _FadeDuration;
    }
    private void AudioManager_PlayRandomAudioContainer(string _ContainerName)
    {
        if (CAudioManager.Instance != null)
        {
            // Passes 0.0f as the last argument, where the fade methods pass m_AudioFadeDuration.
            CAudioManager.Instance.PlayVariant(_ContainerName, PlayType.Once, 0.0f);
        }
    }
    private void AudioManager_StopRandomAudioContainer(string _ContainerName)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.StopVariant(_ContainerName);
        }
    }
}
