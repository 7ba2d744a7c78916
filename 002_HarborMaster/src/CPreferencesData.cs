/*
 * Holds the player's mute flags for music, sound and ambient audio. Each setter stores its flag
 * and then notifies its change delegate when CDralaviaGenericDelegate.IsValid accepts it, even if
 * the value did not change. Serialize and DeSerialize copy the three flags to and from a
 * CSerializedPreferences.
 */
using System;
using HarborMaster;

public class CPreferencesData
{
    public CDralaviaGenericDelegate<Action<bool>> MusicMuteChanged;
    public CDralaviaGenericDelegate<Action<bool>> SoundMuteChanged;
    public CDralaviaGenericDelegate<Action<bool>> AmbientMuteChanged;

    private bool m_MusicMuted = false;
    private bool m_SoundMuted = false;
    private bool m_AmbientMuted = false;

    public bool AmbientMuted
    {
        get { return m_AmbientMuted; }
        set 
        {
            // The field is written before listeners run, so a handler that reads AmbientMuted sees
            // the new value.
            m_AmbientMuted = value;

            if(CDralaviaGenericDelegate<Action<bool>>.IsValid(AmbientMuteChanged))
                AmbientMuteChanged.Invoke(value);
        }
    }

    public bool MusicMuted
    {
        get { return m_MusicMuted; }
        set
        {
            m_MusicMuted = value;

            if(CDralaviaGenericDelegate<Action<bool>>.IsValid(MusicMuteChanged))
                MusicMuteChanged.Invoke(value);
        }
    }

    public bool SoundMuted
    {
        get { return m_SoundMuted; }
        set
        {
            m_SoundMuted = value;

            if (CDralaviaGenericDelegate<Action<bool>>.IsValid(SoundMuteChanged))
                SoundMuteChanged.Invoke(value);
        }
    }

    public CSerializedPreferences Serialize()
    {
        CSerializedPreferences serializedPref = new CSerializedPreferences();
        serializedPref.musicMuted = m_MusicMuted;
        serializedPref.soundMuted = m_SoundMuted;
        serializedPref.ambientMuted = m_AmbientMuted;
        return serializedPref;
    }

    public void DeSerialize(CSerializedPreferences _data)
    {
        // Writes the fields directly instead of using the setters, so loading preferences sends no
        // change notifications.
        m_MusicMuted = _data.musicMuted;
        m_SoundMuted = _data.soundMuted;
        m_AmbientMuted = _data.ambientMuted;
    }
}
