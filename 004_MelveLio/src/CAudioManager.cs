using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


/// <summary>
/// This class manages AudioClips as a Singleton. Load AudioClips with the provided function.
/// Then play them from anywhere by calling CAudioManager.Instance.Play("sound-name").
/// If playing this instance will be a child of the singleton-gameobject it belongs to.
/// </summary>
public class CAudioManager : CDralaviaManagerBase
{
	/// <summary>
	/// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null before the manager
	/// is added and after it is removed.
	/// </summary>
	private static CAudioManager s_Instance = null;
	public static CAudioManager Instance { get { return s_Instance; } }

	// category volumes and mutes
	private int audioCategoryCount = 0;
	/// <summary>
	/// Indexed by (int)AudioCategory and sized from the enum's name count, so the enum values must
	/// run from 0 to count-1.
	/// </summary>
	private float[] audioCategoryVolumes = null;
	private bool[] audioCategoryMutes = null;

	// the scene global audiolistener
	private AudioListener m_GlobalAudioListener;

	// Parent gameobject that contains all instances as children
	private GameObject m_Container;

	// Parent gameobject that contains prefabs as children
	private GameObject m_PrefabContainer;

	// List of all currently playing sounds that duck the tainted categories. Removed automatically after playing.
	private List<CCategorizedAudio> tainting_Audios;

	//original prefab soundProject
	private CAudioManagerSettings soundProject;

	// Associating a category with "tainting" audios from that category using the duckingWeight
	private float duckingWeight = 0.4f; // 1f is no attenuation for other playing audios
	private float duckingWeightFadeOutDurationInSeconds = 0.2f;
	private float duckingWeightFadeInDurationInSeconds = 0.5f;
	/// <summary>
	/// Only categories in this array are ducked. A new array of one element holds
	/// default(AudioCategory), the enum value 0.
	/// </summary>
	private AudioCategory[] tainting = new AudioCategory[1];
	/// <summary>
	/// float.MinValue makes the elapsed time huge before any ducking has happened, so the first
	/// update clamps straight to the limit instead of fading.
	/// </summary>
	private float lastTaintedTime = float.MinValue;
	private float lastUntaintedTime = float.MinValue;
	/// <summary>
	/// Multiplier for tainted categories in GetCategoryVolume. It moves between duckingWeight (0.4)
	/// and 1.
	/// </summary>
	private float currentCategoryDuckingWeight = 1.0f;

	/// <summary>
	/// Reused every frame as a snapshot of audioContainer. It starts at 64 and grows to Count + 16
	/// when more sounds exist.
	/// </summary>
	private CCategorizedAudio[] m_AudioContainerAsArray = new CCategorizedAudio[64];

	// Loaded AudioClips for runtime lookup and to load back resource assetts after
	private Dictionary<string, GameObject> audioGameObjectPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// One instance per sound name. Dictionary.Add throws on a duplicate key, so instances are only
	/// created after the lookup by name has failed.
	/// </summary>
	private Dictionary<string, CCategorizedAudio> audioContainer = new Dictionary<string, CCategorizedAudio>();

	private Dictionary<string, CRandomAudio> m_RandomAudiosContainer = new Dictionary<string, CRandomAudio>();//Random Audios with Variations

	protected override void OnAddManager()
	{
		s_Instance = this;

		// Every category starts at full volume, unmuted.
		audioCategoryCount = Enum.GetNames(typeof(AudioCategory)).Length;
		audioCategoryVolumes = new float[audioCategoryCount];
		audioCategoryMutes = new bool[audioCategoryCount];
		for (int i = 0; i < audioCategoryCount; i++)
		{
			audioCategoryVolumes[i] = 1.0f;
			audioCategoryMutes[i] = false;
		}

		// ... get the *scene global* listener by name
		GameObject globalAudioListenerGameObject = GameObject.Find("AudioListenerGameObject");

		// .. and locally cache the object for deactivation/reactivation
		if (globalAudioListenerGameObject != null)
		{
			m_GlobalAudioListener = globalAudioListenerGameObject.GetComponent<AudioListener>();
		}

		// The prefab at Resources/Sounds/AudioPrefab must exist and carry CAudioManagerSettings,
		// because every later load builds its path from soundProject.
		GameObject soundManagerGameobject = (GameObject)Resources.Load("Sounds/AudioPrefab");
		soundProject = soundManagerGameobject.GetComponent<CAudioManagerSettings>();

		// create one container that we can put all our audiosources under
		m_Container = new GameObject("AudioPrefabsContainer");
		m_Container.AddComponent<CDontDestroyOnLoad>();
        
		// This listener lives on the container marked CDontDestroyOnLoad, so sounds stay audible
		// when the scene listener is deactivated.
		m_Container.AddComponent<AudioListener>();

		tainting_Audios = new List<CCategorizedAudio>();
	}

	/// <summary>
	/// Writes the volume and mute of every audio category to the stream.
	/// </summary>
	public void Serialize(MemoryStream _ms)
	{
		// The count goes first so DeSerialize knows how many pairs to read. Each pair is volume
		// then mute, and the reader must use the same order.
		CUtils.WriteToStream(_ms, (int)audioCategoryCount);
		for (int i = 0; i < audioCategoryCount; i++)
		{
			CUtils.WriteToStream(_ms, (float)audioCategoryVolumes[i]);
			CUtils.WriteToStream(_ms, (bool)(audioCategoryMutes[i]));
		}
	}

	public void DeSerialize(MemoryStream _ms)
	{
		int _audioCategoryCount = CUtils.ReadFromStreamInt(_ms);
		for (int i = 0; i < _audioCategoryCount; i++)
		{
			// Values go through the setters, so volumes are clamped and live sounds of each
			// category are updated at once.
			SetCategoryVolume((AudioCategory)i, CUtils.ReadFromStreamFloat(_ms));
			SetCategoryMute((AudioCategory)i, CUtils.ReadFromStreamBool(_ms));
		}
	}

	protected override void OnRemoveManager()
	{
		s_Instance = null;
		// Frees assets that are no longer referenced, including loaded audio prefabs.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Turns off the scene global audio listener.
	/// But Sounds can be played!
	/// </summary>
	public void DeactivateGlobalAudioListener()
	{
		if (m_GlobalAudioListener != null)
		{
			m_GlobalAudioListener.enabled = false;
		}
	}

	/// <summary>
	/// Turns on the scene global audio listener.
	/// </summary>
	public void ActivateGlobalAudioListener()
	{
		if (m_GlobalAudioListener != null)
		{
			m_GlobalAudioListener.enabled = true;
		}
	}

	/// <summary>
	/// Intended to search for a matching regular expression inside all instantiated sounds.
	/// Currently always returns an empty list.
	/// </summary>
	/// <param name="regularExpression">Regular expression to match with CAudioManager's instantiated sounds</param>
	/// <returns>List of match expression</returns>
	public List<CCategorizedAudio> GetByMatchingNameRegularExpression(string regularExpression)
	{
		List<CCategorizedAudio> foundObjects = new List<CCategorizedAudio>();

		return foundObjects;
	}

	/// <summary>
	/// Play a sound with a FadeIn.
	/// This is just a shortcut for play and fade. It is convenient because you don't have to make
	/// another call with delay to start the fade. The fade starts at zero volume.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	/// <param name="_PlayType">Playing mode, this is just passed through to the play routine</param>
	/// <param name="_FadeDuration">Make it happen in x seconds</param>
	/// <returns>True, if the clip was found</returns>
	public bool PlayAndFadeIn(string _Name, PlayType _PlayType, float _FadeDuration)
	{
		// Creates or loads the instance if none exists, so a fade-in also works for a sound never
		// played before.
		GameObject _audioGameObject = PlayByNameGetGameObject(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();

			// Ducking is never requested on this path.
			InternalPlay(_categorizedAudio, _PlayType, false);

			// start with this fade-value when starting the fade
			_categorizedAudio.FadeValue = 0.0f;
			// Fade resets FadeValue to 0 for FadeType.IN. It logs and does nothing if the
			// AudioSource is not yet playing.
			Fade(_categorizedAudio, _FadeDuration, FadeType.IN);
			return true;
		}
		else
		{
			CDralaviaDebug.LogWarning("PlayAndFadeIn(...) no such sound: " + _Name, CDralaviaLogType.Framework);
			return false;
		}
	}

	/// <summary>
	/// Tries to find an instance GameObject of the sound-GameObject with the given name, which
	/// called the method.
	/// </summary>
	/// <param name="_Name">Name of the sound</param>
	/// <returns>true if it is playing</returns>
	public bool IsPlaying(string _Name)
	{
		GameObject _audioGameObject = GetGameObjectByName(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();

			if (categorizedAudio != null)
			{
				if (categorizedAudio.IsPlaying())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Try to play an audio-clip as a one-shot. This will only be played if another sound of the same name is not already playing.
	/// Otherwise it returns false.
	/// </summary>
	/// <param name="_Name">requested sound</param>
	/// <returns>False if already playing.</returns>
	public bool TryPlay(string _Name)
	{
		return TryPlay(_Name, PlayType.Once);
	}
	/// <summary>
	/// Try to play an audio-clip. This will only be played if another sound of the same name is not already playing.
	/// </summary>
	/// <param name="_Name">requested sound</param>
	/// <param name="_PlayType">Loop or Once</param>
	/// <returns>False if already playing.</returns>
	public bool TryPlay(string _Name, PlayType _PlayType)
	{
		GameObject _audioGameObject = GetGameObjectByName(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();

			// A missing component counts as not playing, so Play is still attempted.
			if (_categorizedAudio == null || !_categorizedAudio.IsPlaying())
			{
				return Play(_Name, _PlayType);
			}
			return false;
		}
		return Play(_Name, _PlayType);
	}

	/// <summary>
	/// Play a sound and get a callback when the sound is finished. 
	/// Only works for PlayOnce sounds.
	/// </summary>
	/// <param name="_Name">requested sound</param>
	/// <param name="_Action">callback method with one parameter</param>
	/// <param name="_Params">a parameter object array for the callback to work with</param>
	/// <returns>True if the sound was found, otherwise a warning is sent and false is returned.</returns>
	public bool PlayWithAction(string _Name, Action<object[]> _Action, object[] _Params)
	{
		CCategorizedAudio _categorizedAudio = GetCategorizedAudioByName(_Name);

		if (_categorizedAudio != null)
		{
			// The callback is stored on the instance. Stop with _bCancelCallback clears it again.
			_categorizedAudio.Action = _Action;
			_categorizedAudio.ActionParams = _Params;

			// Actions are only possible for play one times
			_categorizedAudio.PlayType = PlayType.Once;
			_categorizedAudio.Play();

			return true;
		}

		CDralaviaDebug.LogWarning("PlayWithAction(): No such sound-prefab: " + _Name, CDralaviaLogType.Framework);
		return false;
	}

	/// <summary>
	/// Play a sound once.
	/// </summary>
	/// <param name="_Name">Requested sound</param>
	/// <returns>True, if the clip was found</returns>
	public bool Play(string _Name)
	{
		return Play(_Name, PlayType.Once, false);
	}

	/// <summary>
	/// Play a sound.
	/// <param name="_Name">Requested sound with this name</param>
	/// <param name="_PlayType">Loop or play once, whereas loops can be stopped</param>
	/// <returns>True, if the clip was found</returns>
	/// </summary>
	public bool Play(string _Name, PlayType _PlayType)
	{
		return Play(_Name, _PlayType, false);
	}

	/// <summary>
	/// Play a sound. If _Ducking is set, the tainted audio categories
	/// are ducked while this sound plays.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	/// <param name="_PlayType">Loop or play once, whereas loops can be stopped</param>
	/// <param name="_Ducking">Make the tainted categories duck when this one plays</param>
	/// <returns>True, if the clip was found</returns>
	public bool Play(string _Name, PlayType _PlayType, bool _Ducking)
	{
		GameObject _audioGameObject = PlayByNameGetGameObject(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();
			if (_categorizedAudio != null)
			{
				return InternalPlay(_categorizedAudio, _PlayType, _Ducking);
			}
		}

		CDralaviaDebug.LogWarning("No such sound-prefab: " + _Name, CDralaviaLogType.Framework);
		return false;
	}

	/// <summary>
	/// Play a sound after a delay.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	/// <param name="_PlayType">Loop or play once, whereas loops can be stopped</param>
	/// <param name="_DelayInSeconds">Delay before the sound starts</param>
	/// <returns>True, if the clip was found</returns>
	public bool Play(string _Name, PlayType _PlayType, float _DelayInSeconds)
	{
		GameObject _audioGameObject = PlayByNameGetGameObject(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();
			if (_categorizedAudio != null)
			{
				// A positive delay only stores the duration and play type; Play is not called
				// here. A delay of zero or less plays immediately.
				if (_DelayInSeconds > 0.0f)
				{
					_categorizedAudio.DelayTimeDuration = _DelayInSeconds;
					_categorizedAudio.PlayType = _PlayType;
					return true;
				}

				//equivalent AudioClip.Play
				return Play(_Name, _PlayType);
			}
		}

		CDralaviaDebug.LogWarning("No such sound-prefab: " + _Name, CDralaviaLogType.Framework);
		return false;
	}

	/// <summary>
	/// Common procedure to inspect a music clip for one-time features, taint and play it.
	/// </summary>
	/// <param name="_categorizedAudio">The found clip</param>
	/// <param name="_PlayType">Loop or Once</param>
	/// <param name="_Ducking">Make the other tainting_Audios duck when this one plays</param>
	private bool InternalPlay(CCategorizedAudio _categorizedAudio, PlayType _PlayType, bool _Ducking)
	{
		_categorizedAudio.PlayType = _PlayType;
		_categorizedAudio.Play();
		if (_Ducking)
		{
			tainting_Audios.Add(_categorizedAudio);
			// Only the first tainting audio restarts the duck-down timer. Later ones join an
			// ongoing duck without resetting it.
			if (tainting_Audios.Count == 1)
			{
				lastTaintedTime = Time.time;
			}
		}
		return true;
	}

	/// <summary>
	/// Tries to find an instance GameObject of the sound-GameObject with the given name.
	/// </summary>
	/// <param name="_name">Requested sound with this name</param>
	/// <returns>null, if no instance exists</returns>
	private GameObject GetGameObjectByName(string _name)
	{
		CCategorizedAudio _categorizedAudio;
		// TryGetValue leaves the out value null on a miss, which the null check relies on.
		audioContainer.TryGetValue(_name, out _categorizedAudio);

		if (_categorizedAudio != null)
		{
			return _categorizedAudio.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Tries to find a loaded prefab of the sound with the given name and instantiates it.
	/// <param name="_Name">Requested sound with this name</param>
	/// <returns>null, if not found.</returns>
	/// </summary>
	private GameObject GetAudioPrefabAndCreateGameObject(string _Name)
	{
		GameObject _audioPrefabGameObject;

		// Reached when the prefab is cached but no instance is registered, for example after
		// DestroyGameObject.
		if (audioGameObjectPrefabs.TryGetValue(_Name, out _audioPrefabGameObject))
		{
			//child game object under prefab-container
			GameObject _audioGameObject = (GameObject)UnityEngine.Object.Instantiate(_audioPrefabGameObject);
    			
			_audioGameObject.name = _Name;

			_audioGameObject.transform.parent = m_Container.transform;

			//remember for stopping
			audioContainer.Add(_Name, _audioGameObject.GetComponent<CCategorizedAudio>());

			return _audioGameObject;
		}
		return null;
	}

	/// <summary>
	/// Loads the prefab of the sound with the given name from the Resources and instantiates it.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	/// <returns>Null, when not found.</returns>
	private GameObject LoadAudioPrefabAndCreateGameObject(string _Name)
	{
		// Example: RuntimePrefabPath "Sounds/Prefabs/" and name "Hit" load "Sounds/Prefabs/Hit".
		GameObject _audioPrefabGameObject = (GameObject)Resources.Load(soundProject.RuntimePrefabPath + _Name);

		if (_audioPrefabGameObject != null)
		{
			// This renames the loaded prefab asset itself, not a copy.
			_audioPrefabGameObject.name = _Name;
			// Only reached when no prefab with this name is cached, so Add does not meet a
			// duplicate key.
			audioGameObjectPrefabs.Add(_Name, _audioPrefabGameObject);

			//child game object under prefab-container
			GameObject _audioGameObject = (GameObject)UnityEngine.Object.Instantiate(_audioPrefabGameObject);

			_audioGameObject.transform.parent = m_Container.transform;

			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();

			// Init runs only for instances made on this first-load path.
			_categorizedAudio.Init();

			_audioGameObject.name = _Name;

			//remember for stopping
			audioContainer.Add(_Name, _categorizedAudio);

			return _audioGameObject;
		}

		CDralaviaDebug.LogError("CAudioManager.LoadAudioPrefabAndCreateGameObject(...): Could not find CCategorizedAudio prefab with name: " + _Name, CDralaviaLogType.Framework);
		return null;
	}


	/// <summary>
	/// Tries to find a random audio container with the given name.
	/// If none is found, load it from the Resources.
	/// <param name="_Name">Requested sound with this name</param>
	/// <returns>null, if not found.</returns>
	/// </summary>
	private CRandomAudio GetRandomAudioOrLoadFromResources(string _Name)
	{
		//first check if we have the randomContainer already loaded
		CRandomAudio _randomAudioContainer = null;
		if (!m_RandomAudiosContainer.TryGetValue(_Name, out _randomAudioContainer))
		{
			//hm.. we don't have it, load the prefab from resources
			//then get it. We won't instantiate the random container itself, as it would not bring any use.
			_randomAudioContainer = LoadRandomAudioPrefab(_Name);
		}
		return _randomAudioContainer;
	}


	/// <summary>
	/// Loads the random audio container prefab with the given name from the Resources.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	/// <returns>Null if not found.</returns>
	private CRandomAudio LoadRandomAudioPrefab(string _Name)
	{
		// The CRandomAudio component on the prefab asset is used directly; it is never
		// instantiated.
		GameObject _randomAudioContainerPrefab = (GameObject)Resources.Load(soundProject.RuntimeRandomContainerPath + _Name);

		if (_randomAudioContainerPrefab != null)
		{
			CRandomAudio _randomAudioContainer = _randomAudioContainerPrefab.GetComponent<CRandomAudio>();

			_randomAudioContainer.name = _Name;

			m_RandomAudiosContainer.Add(_Name, _randomAudioContainer);

			return _randomAudioContainer;
		}
		CDralaviaDebug.LogError("CAudioManager.LoadRandomAudioPrefab(...): Could not find CRandomAudio prefab with name: " + _Name, CDralaviaLogType.Framework);
		return null;
	}


	/// <summary>
	/// First search an existing instance, then instantiate a loaded prefab, then load the prefab from the Resources.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	/// <returns>Null, when not found.</returns>
	private GameObject PlayByNameGetGameObject(string _Name)
	{
		// get an instance of the sound from our container
		GameObject _audioGameObject = GetGameObjectByName(_Name);

		//are we inside the first place?
		if (_audioGameObject == null)
		{
			_audioGameObject = GetAudioPrefabAndCreateGameObject(_Name);

			// no instance of prefab found? THEN!
			if (_audioGameObject == null)
			{
				//load "the" single instance of the audio prefab from resources (only one for every prefab of the project)
				_audioGameObject = LoadAudioPrefabAndCreateGameObject(_Name);
			}
		}

		return _audioGameObject;
	}

	//===========
	// VARIANTEN
	//===========

	/// <summary>
	/// Calls the CAudioManager to play a Audio which has variations, then
	/// loads a random variation and plays it.
	/// </summary>
	/// <param name="_Name">Name of the random Audio</param>
	/// <returns>False if something went wrong (for example "Sonud not found")</returns>
	public bool PlayVariant(string _Name, PlayType _PlayType, float _Delay)
	{
		return PlayVariant(_Name, _PlayType, _Delay, -1);
	}

	/// <summary>
	/// Calls the CAudioManager to play a Audio which has variations, then
	/// loads the in _idx defined randomaudio variation and plays it.
	/// </summary>
	/// <param name="_Name">Name of the audio / random audio</param>
	/// <param name="_idx">Index of variation of the random Audio. -1 ==  random Audio</param>
	/// <returns>False if something went wrong (for example "Sonud not found")</returns>
	/// <param name="_PlayType">complex type of playingtypes</param>
	public bool PlayVariant(string _Name, PlayType _PlayType, float _Delay, int _Idx)
	{
		CRandomAudio _randomAudioContainer = GetRandomAudioOrLoadFromResources(_Name);

		if (_randomAudioContainer != null)
		{
			_randomAudioContainer.Play(_Idx, _PlayType, _Delay);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Stop and cancel all callbacks of an audio with the name of _Name 
	/// (callbacks should not be used normally, only for combats and world events for party!)
	/// </summary>
	public void StopAndCancelCallback(string _Name)
	{
		Stop(_Name, true, true);
	}

	/// <summary>
	/// Stop the audio whose instance has the given name.
	/// </summary>
	public void Stop(string _Name)
	{
		Stop(_Name, true, false);
	}


	/// <summary>
	/// Stop the first audio whose instance has the given name.
	/// </summary>
	/// <param name="_Name">Requested sound with this name</param>
	public void Stop(string _Name, bool _DoWarn, bool _bCancelCallback)
	{
		CCategorizedAudio _categorizedAudio = GetCategorizedAudioByName(_Name);

		if (_categorizedAudio != null)
		{

			//do not make any callbacks
			if (_bCancelCallback == true)
			{
				_categorizedAudio.Action = null;
				_categorizedAudio.ActionParams = null;
			}
			_categorizedAudio.Stop();
		}
		else if (_DoWarn)
		{
			CDralaviaDebug.LogWarning("CAudioManager.Stop(...): Did not find sound with name: " + _Name, CDralaviaLogType.Framework);
		}
	}

	/// <summary>
	/// Stop sounds, which are variants of a random sound
	/// </summary>
	/// <param name="_Name">Base name of the variants</param>
	public void StopVariant(string _Name)
	{
		//stop all variants with the name "_Name"
		foreach (KeyValuePair<string, CCategorizedAudio> _Pair in audioContainer)
		{
			// Substring match: "Hit" also stops "Hit_1" and "BigHit".
			if (_Pair.Key.Contains(_Name))
			{
				if (_Pair.Value != null)
				{
					_Pair.Value.Stop();
				}
			}
		}
	}


	/// <summary>
	/// Stop all sources currently playing
	/// </summary>
	public void StopAll()
	{
		foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
		{
			// Stops the AudioSource directly rather than calling CCategorizedAudio.Stop, so the
			// keep flags and callbacks are left as they are.
			_audioGameObject.AudioSource.Stop();
		}
	}

	/// <summary>
	/// Stop all sounds of a category
	/// </summary>
	/// <param name="audioCategory"></param>
	public void StopAndClearCategory(AudioCategory audioCategory)
	{
		foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
		{
			if (_audioGameObject.m_AudioCategory == audioCategory)
			{
				// The flags are cleared before Stop so that stopping can release the instance and
				// the prefab.
				_audioGameObject.m_KeepGameObject = false;
				_audioGameObject.m_KeepPrefab = false;
				_audioGameObject.NotYetPlayed = false;
				_audioGameObject.Stop();
			}
		}
	}

	/// <summary>
	/// Completely cleanup 
	/// </summary>
	public void StopAndClearAll()
	{
		foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
		{
			_audioGameObject.m_KeepGameObject = false;
			_audioGameObject.m_KeepPrefab = false;
			_audioGameObject.NotYetPlayed = false;
			_audioGameObject.Stop();
		}
	}

	//===========
	// EFFECTS
	//===========

	/// <summary>
	/// Gets the volume of a category, multiplied with the current ducking weight if the category is tainted.
	/// </summary>
	/// <param name="audioCategory">Category of Volume</param>
	/// <returns>Volume between 0 and 1</returns>
	public float GetCategoryVolume(AudioCategory audioCategory)
	{
		float _CategoryDuckingWeight = 1.0f;
		// The first matching tainting category applies the current ducking weight. Other
		// categories use weight 1.
		foreach (AudioCategory _TaintingCategory in tainting)
		{
			if (_TaintingCategory == audioCategory)
			{
				_CategoryDuckingWeight = currentCategoryDuckingWeight;
				break;
			}
		}

		return audioCategoryVolumes[(int)audioCategory] * _CategoryDuckingWeight;
	}


	/// <summary>
	/// Sets the volume of a category and updates all sounds of that category.
	/// </summary>
	/// <param name="audioCategory">Category of Volume.</param>
	/// <param name="categoryVolume">Volume between 0 and 1</param>
	public void SetCategoryVolume(AudioCategory audioCategory, float categoryVolume)
	{
		// Values below 0.01 snap to 0 and values above 1 clamp to 1: 0.005 becomes 0 and 1.3
		// becomes 1.
		if (categoryVolume < 0.01f)
		{
			categoryVolume = 0.0f;
		}
		else if (categoryVolume > 1.0f)
		{
			categoryVolume = 1.0f;
		}

		audioCategoryVolumes[(int)audioCategory] = categoryVolume;

		foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
		{
			if (_audioGameObject.m_AudioCategory == audioCategory)
			{
				_audioGameObject.UpdateVolume();
			}
		}
	}

	public bool GetCategoryMute(AudioCategory audioCategory)
	{
		return audioCategoryMutes[(int)audioCategory];
	}
	/// <summary>
	/// Sets the mute of a category and updates all sounds of that category.
	/// </summary>
	/// <param name="_AudioCategory">Category of Volume.</param>
	/// <param name="_Mute">True to mute</param>
	public void SetCategoryMute(AudioCategory _AudioCategory, bool _Mute)
	{
		audioCategoryMutes[(int)_AudioCategory] = _Mute;
		foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
		{
			if (_audioGameObject.m_AudioCategory != _AudioCategory)
			{
				continue;
			}
			_audioGameObject.UpdateMute();
		}
	}

	/// <summary>
	/// Toggles the mute of a category.
	/// </summary>
	/// <param name="audioCategory"> Sound Effect category: Weather, Effects, Voice, Music.</param>
	public void ToggleCategoryMute(AudioCategory audioCategory)
	{
		// Toggles the stored flag and updates live sounds through SetCategoryMute.
		SetCategoryMute(audioCategory, !audioCategoryMutes[(int)audioCategory]);
	}

	/// <summary>
	/// Sets the mute for all categories.
	/// </summary>
	/// <param name="_Mute">True to mute</param>
	public void SetMuteAllCategories(bool _Mute)
	{
		for (int watListener = 0; watListener < audioCategoryMutes.Length; watListener++)
		{
			audioCategoryMutes[watListener] = _Mute;
			continue;
		}

		foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
		{
			_audioGameObject.UpdateMute();
		}

	}

	/// <summary>
	/// Fade out an an Audio to zero and kill it
	/// </summary>
	/// <param name="_Name">Name of the audio</param>
	/// <param name="_FadeDuration">Duration in seconds to Fade out</param>
	public void FadeOutAndDestroyGameObject(string _Name, float _FadeDuration)
	{
		CCategorizedAudio _categorizedAudio = GetCategorizedAudioByName(_Name);

		if (_categorizedAudio != null)
		{
			// If the source is not playing, Fade only logs, but the flags below are still set.
			Fade(_categorizedAudio, _FadeDuration, FadeType.OUT);

			if (_categorizedAudio != null)
			{
				//remove game object later
				_categorizedAudio.m_KeepGameObject = false;
			}
		}
	}

	/// <summary>
	/// Fade out an an Audio to zero and kill it together with its prefab
	/// </summary>
	/// <param name="_Name">Name of the fading audio / destroying prefab of the audio gameobject</param>
	/// <param name="_FadeDuration">Duration in seconds to Fade out</param>
	public void FadeOutAndDestroyGameObjectAndPrefab(string _Name, float _FadeDuration)
	{
		CCategorizedAudio _categorizedAudio = GetCategorizedAudioByName(_Name);

		if (_categorizedAudio != null)
		{
			Fade(_categorizedAudio, _FadeDuration, FadeType.OUT);

			if (_categorizedAudio != null)
			{
				_categorizedAudio.m_KeepGameObject = false;
				_categorizedAudio.m_KeepPrefab = false;
			}
		}
	}

	private CCategorizedAudio GetCategorizedAudioByName(string _Name)
	{
		// The lookup creates or loads an instance when none exists, so Stop or Fade on a name
		// never played still instantiates it.
		GameObject _audioGameObject = PlayByNameGetGameObject(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();
			return _categorizedAudio;
		}
		return null;
	}



	/// <summary>
	/// Fade in/out an an Audio from/to zero.
	/// </summary>
	/// <param name="_CategorizedAudio">AudioSource to Fade</param>
	/// <param name="_FadeDuration">Duration in seconds to Fade in/out</param>
	/// <param name="_FadeType">FadeIn or FadeOut</param>
	public void Fade(CCategorizedAudio _CategorizedAudio, float _FadeDuration, FadeType _FadeType)
	{
		if (_CategorizedAudio == null)
			return;

		// Fading requires a playing source, so for a new sound Play must come before Fade.
		if (!_CategorizedAudio.AudioSource.isPlaying)
		{
			CDralaviaDebug.LogWarning("CAudioManager.Fade: Cannot fade AudioSource with name: " + _CategorizedAudio.name + "Cause: AudioSource is not playing, muted or volume is 0.", CDralaviaLogType.Framework);
			return;
		}
		_CategorizedAudio.FadingType = _FadeType;
		if (_FadeType == FadeType.IN)
		{
			_CategorizedAudio.FadeValue = 0.0f;
			// A duration of 0 gives infinite speed through float division, so the fade completes
			// at once.
			_CategorizedAudio.FadeSpeedPerSecond = 1 / _FadeDuration;
		}
		else if (_FadeType == FadeType.OUT)
		{
			_CategorizedAudio.FadeValue = 1.0f;
			// Fade-out always starts from full volume, whatever the current fade value is.
			_CategorizedAudio.FadeSpeedPerSecond = -1 / _FadeDuration;
		}
	}

	/// <summary>
	/// Fade in/out an an Audio from/to zero.
	/// </summary>
	/// <param name="_Name">Name of the fading audio</param>
	/// <param name="_FadeDuration">Duration in seconds to Fade in/out</param>
	/// <param name="_FadeType">FadeIn or FadeOut</param>
	public void Fade(string _Name, float _FadeDuration, FadeType _FadeType)
	{
		GameObject _audioGameObject = PlayByNameGetGameObject(_Name);

		if (_audioGameObject != null)
		{
			CCategorizedAudio _categorizedAudio = _audioGameObject.GetComponent<CCategorizedAudio>();
			if (_categorizedAudio != null)
			{
				Fade(_categorizedAudio, _FadeDuration, _FadeType);
				return;
			}
		}

		CDralaviaDebug.LogWarning("Fade(...) no such sound: " + _Name, CDralaviaLogType.Framework);
	}

	public void DestroyGameObject(string _Name)
	{
		CCategorizedAudio _categorizedAudio = null;

		if (audioContainer.TryGetValue(_Name, out _categorizedAudio))
		{
			// Destroy takes effect at the end of the frame. The entry is removed now, so the next
			// Play creates a fresh instance.
			GameObject.Destroy(_categorizedAudio.gameObject);
			audioContainer.Remove(_Name);
		}
		else
		{
			CDralaviaDebug.LogWarning("CAudioManager.DestroyGameObject(...) no gameobject with given name: " + _Name, CDralaviaLogType.Framework);
		}
	}

	public void DestroyPrefab(string _Name)
	{
		GameObject _audioPrefabGameObject = null;

		if (audioGameObjectPrefabs.TryGetValue(_Name, out _audioPrefabGameObject))
		{
			// Only removes the cache entry; the next request reloads the prefab from Resources.
			audioGameObjectPrefabs.Remove(_Name);
		}
		else
		{
			CDralaviaDebug.LogWarning("CAudioManager.DestroyPrefab(...) no prefab-gameobject with given name: " + _Name, CDralaviaLogType.Framework);
		}
	}


	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);

		//each frame all songs update its volume by the current CAudioManger Volume-Settings

		//workaround becaus of enumerating errors (dictionary changed while updating enumerated etc.)
		if (m_AudioContainerAsArray.Length < audioContainer.Count)
		{
			// The extra 16 slots avoid reallocating for every newly added sound.
			m_AudioContainerAsArray = new CCategorizedAudio[audioContainer.Count + 16];
		}

		// Iterating over a copy lets UpdateAudio add or remove dictionary entries without breaking
		// the enumeration.
		audioContainer.Values.CopyTo(m_AudioContainerAsArray, 0);

		// now iterate over the copy

		for (int watLoopAudio = audioContainer.Count, watLoop = 0; watLoop < watLoopAudio; watLoop++)
		{
			m_AudioContainerAsArray[watLoop].UpdateAudio(aTimeElapsed);
		}

		//update ducking: remove tainting audios that finished playing
		List<CCategorizedAudio> _finishedAudios = null;
		// Finished audios are collected first, because removing from a List inside its own foreach
		// throws.
		foreach (CCategorizedAudio _taintingAudio in tainting_Audios)
		{
			if (_taintingAudio.AudioSource == null || !_taintingAudio.AudioSource.isPlaying)
			{
				if (_finishedAudios == null)
				{
					_finishedAudios = new List<CCategorizedAudio>(16);
				}
				_finishedAudios.Add(_taintingAudio);
				if (_taintingAudio.AudioSource == null)
				{
					CDralaviaDebug.LogWarning("Update Ducking: AudioSource null", CDralaviaLogType.Framework);
				}
			}
		}

		if (_finishedAudios != null)
		{
			foreach (CCategorizedAudio _finishedAudio in _finishedAudios)
			{
				tainting_Audios.Remove(_finishedAudio);
			}
			// Un-ducking starts only when the last tainting audio has finished.
			if (_finishedAudios.Count > 0 && tainting_Audios.Count == 0)
			{
				lastUntaintedTime = Time.time;
			}
		}

		if (tainting_Audios.Count == 0)
		{
			// fade the ducking weight back to 1
			float _timeSinceUntainted = Time.time - lastUntaintedTime;
			// Keeps updating until the weight is back at exactly 1, even after the fade time has
			// passed.
			if (_timeSinceUntainted <= duckingWeightFadeInDurationInSeconds || currentCategoryDuckingWeight != 1.0f)
			{
				// With weight 0.4 and a 0.5 s fade-in, 0.25 s after the last tainting audio ends:
				// 0.4 + 0.6 / 0.5 * 0.25 = 0.7.
				currentCategoryDuckingWeight = Mathf.Min(1.0f, duckingWeight + (1.0f - duckingWeight) / duckingWeightFadeInDurationInSeconds * _timeSinceUntainted);
				foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
				{
					_audioGameObject.UpdateVolume();
				}
			}
		}
		else
		{
			// fade the ducking weight down to duckingWeight
			float _timeSinceTainted = Time.time - lastTaintedTime;
			if (_timeSinceTainted <= duckingWeightFadeOutDurationInSeconds || currentCategoryDuckingWeight != duckingWeight)
			{
				// With a 0.2 s fade-out, 0.1 s after tainting starts: 1 - 0.6 / 0.2 * 0.1 = 0.7.
				// From 0.2 s on, the weight stays at 0.4.
				currentCategoryDuckingWeight = Mathf.Max(duckingWeight, 1.0f - (1.0f - duckingWeight) / duckingWeightFadeOutDurationInSeconds * _timeSinceTainted);
				foreach (CCategorizedAudio _audioGameObject in audioContainer.Values)
				{
					_audioGameObject.UpdateVolume();
				}
			}
		}
	}
}
