/*
 * Keeps the music, sound and ambient mute flags in a CPreferencesData and exposes them as
 * properties. Any setter marks the preferences dirty, and the next OnUpdateManager serializes them
 * and sends them once through CGameServiceManager. Change events raised by the data object are
 * forwarded to CAudioManager and then to the optional public delegates. Instance is set in
 * OnAddManager and cleared in OnRemoveManager.
 */
using System;

using HarborMaster;
using UnityEngine;
using Dralavia;

public class CPreferencesManager : CSerializableManagerBase
{
	public bool MusicMuted
	{
		get { return m_Preferences.MusicMuted;}
		// The dirty flag is set even when the value does not change; several sets within one frame
		// still produce a single sync.
		set { m_Preferences.MusicMuted = value; m_bSerializePreferences = true;}
	}
	
	public bool SoundMuted
	{
		get { return m_Preferences.SoundMuted;}
		set 
		{ 
			m_Preferences.SoundMuted = value; 
			m_bSerializePreferences = true;
		}
	}
	
	public bool AmbientMuted
	{
		get { return m_Preferences.AmbientMuted;}
		set { m_Preferences.AmbientMuted = value; m_bSerializePreferences = true;}
	}
	
	#region public singleton
	
	private static CPreferencesManager _instance;
	
	public static CPreferencesManager Instance
	{
		get { return _instance; }
	}
	
	#endregion

	#region Delegates 

	public CDralaviaGenericDelegate<Action<bool>> MusicMuteChanged;
	public CDralaviaGenericDelegate<Action<bool>> SoundMuteChanged;
	public CDralaviaGenericDelegate<Action<bool>> AmbientMuteChanged;

	#endregion

	#region member

	private CPreferencesData m_Preferences = new CPreferencesData();
	private bool m_bSerializePreferences = false;

	#endregion

	#region public methods
	
	protected override void OnAddManager()
	{
		base.OnAddManager();
		
		_instance = this;

		// Mute changes flow from the data object into the handlers below; the same three
		// subscriptions are removed in OnRemoveManager.
		m_Preferences.MusicMuteChanged += OnMusicMuteChanged;
		m_Preferences.SoundMuteChanged += OnSoundMuteChanged;
		m_Preferences.AmbientMuteChanged += OnAmbientMuteChanged;
	}
	
	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();

		m_Preferences.MusicMuteChanged -= OnMusicMuteChanged;
		m_Preferences.SoundMuteChanged -= OnSoundMuteChanged;
		m_Preferences.AmbientMuteChanged -= OnAmbientMuteChanged;
		_instance = null;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);

		// The flag is cleared after the sync call, so a further change during a later frame
		// triggers another send.
		if (m_bSerializePreferences)
		{
			CSerializedPreferences serialized = m_Preferences.Serialize();
			HarborMaster.CGameServiceManager.Instance.SyncPreferencesData (serialized);
			m_bSerializePreferences = false;
		}
	}

	void OnMusicMuteChanged (bool muted)
	{
		CAudioManager.Instance.SetCategoryMute (AudioCategory.eMusic, muted);
		// The audio category is muted first, and listeners are notified only when the delegate
		// passes IsValid.
		if(CDralaviaGenericDelegate<Action<bool>>.IsValid(MusicMuteChanged))
		{
			MusicMuteChanged.Invoke(muted);
		}
	}

	void OnSoundMuteChanged (bool muted)
	{
		CAudioManager.Instance.SetCategoryMute (AudioCategory.eFx, muted);
		if(CDralaviaGenericDelegate<Action<bool>>.IsValid(SoundMuteChanged))
		{
			SoundMuteChanged.Invoke(muted);
		}
	}

	void OnAmbientMuteChanged (bool muted)
	{
		CAudioManager.Instance.SetCategoryMute (AudioCategory.eAmbient, muted);
		if(CDralaviaGenericDelegate<Action<bool>>.IsValid(AmbientMuteChanged))
		{
			AmbientMuteChanged.Invoke(muted);
		}
	}
	
	public CSerializedPreferences Serialize()
	{
		return m_Preferences.Serialize();
	}
	
	/// <summary>
	/// After loading, all three handlers are called directly so the audio state and listeners match
	/// the loaded data; the dirty flag is not set, so loaded preferences are not sent back.
	/// </summary>
	public void OnDeSerialize (CSerializedPreferences _data)
	{
		m_Preferences.DeSerialize (_data);
		OnMusicMuteChanged (MusicMuted);
		OnAmbientMuteChanged (AmbientMuted);
		OnSoundMuteChanged (SoundMuted);
	}

	#endregion
}
