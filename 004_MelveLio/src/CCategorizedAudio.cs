/*
 * Wraps one AudioSource whose volume is its original volume times its category volume from
 * CAudioManager times a fade value kept between 0 and 1. UpdateAudio, called each frame, counts
 * down a start delay or else steps any fade, then checks whether playback has ended. On the change
 * from playing to stopped it fires a one-shot callback and asks the manager to destroy the object
 * or prefab unless the keep flags say otherwise. These checks wait until Play or Stop has run
 * once.
 */
using System;
using UnityEngine;

[AddComponentMenu("DRALAVIAAudio/CCategorizedAudio")]

public class CCategorizedAudio : MonoBehaviour
{
    private AudioSource m_AudioSource;

    /// <summary>
    /// Negative means not captured yet; OrigVolume reads the source's volume once, so later volume
    /// writes do not compound.
    /// </summary>
    private float m_OrigVolume = -1;

    private FadeType m_FadingType; // current transition state
    private PlayType m_PlayType; // play once or loop

    private float m_FadeSpeedPerSecond;
    private float m_FadeTimeDuration;

    private float m_FadeValue = 1.0f;
    private float m_DelayTimeDuration;

    public AudioCategory m_AudioCategory;
    private Action<object[]> m_Action;
    private object[] m_ActionParams;
    private bool m_bWasPlaying = false; // for action check
    public bool m_KeepGameObject = true;
    public bool m_KeepPrefab = true;
    
    private bool m_NotYetPlayed = true;

    public Action<object[]> Action { get { return m_Action; } set { m_Action = value; } }
    public object[] ActionParams { get { return m_ActionParams; } set { m_ActionParams = value; } }

    public AudioSource AudioSource { get { if (m_AudioSource == null) m_AudioSource = GetComponent<AudioSource>(); return m_AudioSource; } set { m_AudioSource = value; } }

    public float OrigVolume { get { if (m_OrigVolume < 0) m_OrigVolume = AudioSource.volume; return m_OrigVolume; } }

    public FadeType FadingType { get { return m_FadingType; } set { m_FadingType = value; } }

    /// <summary>
    /// KeepCurrent is ignored, leaving the previous mode in place.
    /// </summary>
    public PlayType PlayType { get { return m_PlayType; } set { if (value != PlayType.KeepCurrent) m_PlayType = value; } }

    public float FadeSpeedPerSecond { get { return m_FadeSpeedPerSecond; } set { m_FadeSpeedPerSecond = value; } }

    public float FadeValue { get { return m_FadeValue; } set { m_FadeValue = value; } }

    public float DelayTimeDuration { get { return m_DelayTimeDuration; } set { m_DelayTimeDuration = value; } }

    public bool NotYetPlayed { get { return m_NotYetPlayed; } set { m_NotYetPlayed = value; } }

    public void Init()
    {
        AudioSource.playOnAwake = false;
        UpdateVolume();
        UpdateMute();
    }

    public void UpdateVolume()
    {
        if (m_FadeValue > 1)
            m_FadeValue = 1;
        else if (m_FadeValue < 0)
            m_FadeValue = 0;

        // For example, original 0.8, category 0.5 and fade 0.5 give 0.2.
        AudioSource.volume = OrigVolume * CAudioManager.Instance.GetCategoryVolume(m_AudioCategory) * m_FadeValue;
    }

    public void UpdateMute()
    {
        AudioSource.mute = CAudioManager.Instance.GetCategoryMute(m_AudioCategory);
    }

    public bool IsFading()
    {
        return (m_FadingType != FadeType.NONE);
    }

    public bool IsDelayed()
    {
        return (m_DelayTimeDuration > 0);
    }

    public void UpdateAudio(float deltaTime)
    {
        if (IsDelayed() == true)
        {
            // Counts down with CUtils.DeltaTimeUnaffected. Once the delay drops below zero, the
            // manager is asked to play this sound by name with the stored play type.
            m_DelayTimeDuration -= CUtils.DeltaTimeUnaffected;
            if (m_DelayTimeDuration < 0)
            {
                m_DelayTimeDuration = 0;
                CAudioManager.Instance.Play(name, m_PlayType);
            }
        }
        else if (IsFading() == true)
        {
            // The sign of the speed sets the direction; the fade type only decides when to stop.
            // For example, −0.5 per second takes a fade-out from 1 to silence in 2 seconds, after
            // which the source is stopped.
            m_FadeValue += m_FadeSpeedPerSecond * CUtils.DeltaTimeUnaffected;
            m_FadeTimeDuration += CUtils.DeltaTimeUnaffected;
            UpdateVolume();

            if (m_FadingType == FadeType.IN)
            {
                if (m_FadeValue >= 1.0f)
                {
                    m_FadeValue = 1.0f;
                    m_FadingType = FadeType.NONE;
                }
            }
            else if (m_FadingType == FadeType.OUT)
            {
                if (m_FadeValue <= 0.0f)
                {
                    m_FadeValue = 0.0f;
                    m_FadingType = FadeType.NONE;
                    AudioSource.Stop();
                }
            }
        }

        CheckForDestroy();
    }

    public void Play()
    {
        AudioSource audio = AudioSource;
        if (audio == null) return;

        if (m_PlayType == PlayType.Loop)
            audio.loop = true;
        else
            audio.loop = false;

        // An already playing sound restarts only for PlayMultipleTimes; other modes leave it
        // running.
        if (m_PlayType == PlayType.PlayMultipleTimes || audio.isPlaying == false)
        {
            UpdateVolume();
            UpdateMute();
            audio.Play();
        }
        // Clearing this lets CheckForDestroy act from now on.
        m_NotYetPlayed = false;
    }

    public void Stop()
    {
        m_NotYetPlayed = false;
        AudioSource audio = AudioSource;
        if (audio != null)
        {
            audio.Stop();
        }
        // Stopping a playing sound makes CheckForAction see the change from playing to stopped and
        // run the callback at once.
        CheckForDestroy();
    }

    private void CheckForDestroy()
    {
        CheckForAction();

        if (m_NotYetPlayed)
            return;
        // Only a source that is silent, with no fade or delay pending, counts as finished.
        if (AudioSource.isPlaying == false && IsFading() == false && IsDelayed() == false)
        {
            string name = this.name;
            if (this.m_KeepGameObject == false)
                CAudioManager.Instance.DestroyGameObject(name);
            
            if (this.m_KeepPrefab == false)
                CAudioManager.Instance.DestroyPrefab(name);
        }
    }

    public bool IsPlaying()
    {
        if (AudioSource != null)
            return AudioSource.isPlaying;

        return false;
    }

    private void CheckForAction()
    {
        bool isPlaying = IsPlaying();

        // Fires once per stop: the callback and its parameters are cleared after use, and
        // m_bWasPlaying keeps this call's state for the next comparison.
        if (m_Action != null && m_bWasPlaying == true && isPlaying == false)
        {
            m_Action(m_ActionParams);
            m_Action = null;
            m_ActionParams = null;
        }

        m_bWasPlaying = isPlaying;
    }
}
