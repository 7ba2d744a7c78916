using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Dralavia;
using Dralavia.Xml;
using SimpleJSON;
using UnityEngine;
using HarborMaster;
using HarborMaster.KPI;

/// <summary>
/// Serializable quest management class
/// </summary>
public class CQuestManager : CSerializableManagerBase
{
	/// <summary>
	/// Quest prefab path
	/// </summary>
	public const string QuestPrefix = "Data/Quests/";
	/// <summary>
	/// Quest chain data file
	/// </summary>
	public const string QuestChainsDataPath = "Assets/Data/Resources/Data/QuestChains_data.json";

	/// <summary>
	/// Singleton quest manager instance.
	/// </summary>
	private static CQuestManager ms_instance = null;
	
	/// <summary>
	/// Singleton quest manager instance.
	/// </summary>
	public static CQuestManager Instance
	{
		get
		{
			return CQuestManager.ms_instance;
		}
	}
	
	/// <summary>
	/// Quest chains data loaded from the quest chains data file.
	/// </summary>
	private CQuestChainsData m_QuestChainsData;

	/// <summary>
	/// Quests can be changed by accepting tiles from merchants. Changes to quests can be disabled with this.
	/// </summary>
	private bool m_enableQuestUpdates = true;
	
	public CDralaviaGenericDelegate< Action< CQuest, bool > > OnQuestAdded;
	public CDralaviaGenericDelegate< Action< CQuest > > OnQuestRemoved;
	public CDralaviaGenericDelegate< Action< CQuest, bool > > OnQuestEnded;

	/// <summary>
	/// The last tutorial quest is saved here, since it is asked a lot, and when this happens, a string hash lookup
	/// and the hashing of the quest hash name is repeated to often every quest-related update.
	/// </summary>
	public int m_lastTutQuestId = -1;
	
	public List< CQuest > m_Quests = new List< CQuest > ();
	
	// Mapping ids -> quest name
	private Dictionary< int, string > m_questURLMapping = new Dictionary< int, string > ();
	
	// List holding the ids of the already completed quests
	private List< int > m_completedQuestsIDs = new List< int > ();
	
	// serialized quests which are already completed, but the persistent data of which is yet to be loaded, for example because they are not yet instantiated.
	private Dictionary< int, CSerializedQuest > m_serializedCompletedQuests = new Dictionary< int, CSerializedQuest > ();
	
	// spawner for generic missions
	private CGenericQuestSpawner m_genericSpawner = new CGenericQuestSpawner ();
	

	/// <summary>
	/// Triggers a Generic quest spawn on next update, even if it is not yet time for one.
	/// </summary>
	public void TriggerGenericQuestSpawn ()
	{
		m_genericSpawner.lastSpawnTime = 0;
	}
	
	/// <summary>
	/// Called when added to the GameManager
	/// </summary>
	protected override void OnAddManager ()
	{
		CQuestManager.ms_instance = this;
		base.OnAddManager ();
		// Updates stay off until something else turns them on; until then OnUpdateManager returns
		// at once, so no quest is completed, synced or removed.
		updatingEnabled = false;

		// gather all quests and save the mapping 'hash' -> quest path
		ReadQuestsFromResourcesFolder ();
		
		// Reads QuestChains data from the data file
		ReadQuestChainsData ();
		
		// Spawner setup runs after the quest name mapping is built, so anything it resolves by
		// quest name or id can already be found.
		m_genericSpawner.Init ();
	}

	/// <summary>
	/// Prepares removing manager from game manager
	/// </summary>
	protected override void OnRemoveManager ()
	{
		CQuestManager.ms_instance = null;
		base.OnRemoveManager ();
	}
	
	/// <summary>
	/// Clears all quests and mappings.
	/// </summary>
	public void Clear ()
	{
		// clear completed quest data and destroy the game objects of all active quests.
		m_serializedCompletedQuests.Clear ();
		m_completedQuestsIDs.Clear ();
		for (int i = 0; i < m_Quests.Count; i++)
		{
			GameObject.Destroy (m_Quests[i].gameObject);
		}
		m_Quests.Clear ();
	}
	
	/// <summary>
	/// Validates the quest chain.
	/// If no quest of the main chain is active, the first quest of the main chain that is not completed is started.
	/// </summary>
	public void ValidateQuestChains ()
	{
		// check, if quest chains contains an active main quest
		bool mainQuestChainHasActiveQuest = this.QuestChainHasActiveQuest ("main");
		if (!mainQuestChainHasActiveQuest)
		{
			// start new quest
			int newQuestId = -1;
			// Chain order decides: the first chain entry missing from the completed ids wins, even
			// if a later one is already done.
			bool foundNewQuest = this.GetFirstNotCompletedQuestOfChain ("main", out newQuestId);
			
			if (foundNewQuest)
			{
				// An active quest with this id makes AddQuest throw, so a quest that is running
				// but not in the chain data is left alone.
				if (this.GetActiveQuest (newQuestId) == null)
				{
					CDralaviaDebug.LogWarning ("Found new quest on main line for the player. Starting it.");
					string questName = GetQuestName (newQuestId);
					this.CreateAndAddQuest (questName, true);
				}
			}			
		}
	}
	
	/// <summary>
	/// Creates a quest from prefab.
	/// </summary>
	/// <returns>The quest from prefab.</returns>
	/// <param name="_questPrefabName">Quest prefab name.</param>
	public CQuest CreateQuestFromPrefab (string _questPrefabName)
	{
		// fetch quest object from resources (pre-transformed prefab)
		GameObject questPrefab = Resources.Load (QuestPrefix + _questPrefabName) as GameObject;
		if (questPrefab == null)
		{
			throw new GameConfigException ("Failed to load " + QuestPrefix + _questPrefabName);
		}
		
		// instantiate quest prefab
		GameObject questObject = null;
		
		try
		{
			questObject = MonoBehaviour.Instantiate (questPrefab) as GameObject;
		}
		catch (Exception e)
		{
			throw new GameConfigException ("Exception during instantiate " + QuestPrefix + _questPrefabName, e);
		}
		
		if (questObject == null)
		{
			throw new GameConfigException ("Failed to instantiate " + QuestPrefix + _questPrefabName);
		}
		
		// cast to quest to get instance
		CQuest quest = questObject.GetComponent< CQuest > ();
		if (quest == null)
		{
			throw new GameConfigException ("Quest is missing CQuest component: " + QuestPrefix + _questPrefabName);
		}
		
		// Hide quest
		quest.gameObject.SetActive (false);
		
		// save original id, since now multiple quests can exist with the same original id.
		quest.uid = GetQuestId (_questPrefabName);
		
		return quest;
	}
	
	/// <summary>
	/// Adds a quest to the manager.
	/// </summary>
	/// <param name="_quest">Quest.</param>
	/// <param name="_newQuest">true, if this quest is new to the player and should be cached for an UI tutorial.</param>
	public void AddQuest (CQuest _quest, bool _newQuest)
	{
		// validate that quest is not already here
		for (int i = 0; i < m_Quests.Count; i++)
		{
			if (m_Quests[i].uid == _quest.uid)
			{
				throw new GameLogicException ("Quest already added: " + _quest.uid);
			}
		}
		
		// if quest was already there, remove from completed, since it is not completed anymore
		if (m_serializedCompletedQuests.ContainsKey (_quest.uid)
			&& m_completedQuestsIDs.Contains (_quest.uid))
		{
			m_completedQuestsIDs.Remove (_quest.uid);
		}
		
		// A quest added while updates are disabled stays inactive until
		// SetQuestUpdatesEnabled(true).
		_quest.gameObject.SetActive (m_enableQuestUpdates);
		_quest.IsNew = _newQuest;
		_quest.OnQuestAdded (_newQuest);
		
		if (_newQuest)
		{
			_quest.SetDirty();
		}

		if (CDralaviaGenericDelegate< Action< CQuest, bool > >.IsValid (this.OnQuestAdded))
		{
			this.OnQuestAdded.Invoke ( _quest, _newQuest );
		}
		
		// The quest joins the list only after the listeners have run, so a handler calling
		// GetActiveQuest for it gets null.
		m_Quests.Add (_quest);				
	}

	/// <summary>
	/// Creates a quest from prefab and adds it.
	/// </summary>
	/// <param name="_questPrefabName">Quest prefab name.</param>
	public CQuest CreateAndAddQuest (string _questPrefabName, bool _newQuest)
	{
		// fetch quest object from resources (pre-transformed prefab)
		CQuest quest = CreateQuestFromPrefab (_questPrefabName);

		// Try to reload from serialized data if it is even existing
		if (m_serializedCompletedQuests.ContainsKey (quest.uid))
		{
			CSerializedQuest seriData = m_serializedCompletedQuests[quest.uid];
			
			try
			{
				quest.DeSerialize (seriData);
			}
			catch (Exception)
			{
				CDralaviaDebug.LogError ("Failed re-deserializing new generic quest " + seriData.uid + ". Ignoring former serialized state.");
				GameObject.Destroy (quest.gameObject);
				// A failed restore leaves the quest half loaded, so it is replaced by a fresh
				// instance and the stored state is dropped for this run.
				quest = CreateQuestFromPrefab (_questPrefabName); // because we need a clean quest after the failed DeSerialization
			}
		}
		
		this.AddQuest (quest, _newQuest);
		
		CQuestKPI questKpi = new CQuestKPI (EKPIType.QUEST_STARTED, quest.uid, false);
		CKPIManager.Instance.AddKPI (questKpi);
		
		return quest;
	}
	
	/// <summary>
	/// Gets the name of the quest by id.
	/// </summary>
	/// <returns>The quest name.</returns>
	/// <param name="id">Identifier.</param>
	public string GetQuestName (int id)
	{
		string questName;
		if (!m_questURLMapping.TryGetValue(id, out questName))
			throw new GameConfigException ("Could not get quest name for id '" + id + "'!");
		
		return questName;
	}

	/// <summary>
	/// Gets all ids
	/// </summary>
	/// <returns>A list of all ids.</returns>
	public IEnumerable< int > GetAllQuestIds ()
	{
		// Returns a live view of the mapping keys, not a copy.
		return m_questURLMapping.Keys;
	}
	
	/// <summary>
	/// Gets the identifier of a quest by name. If name does not exist, an Exception is thrown.
	/// </summary>
	/// <returns>The quest identifier.</returns>
	/// <param name="name">The name of the quest to search id for</param>
	public int GetQuestId (string name)
	{
		// A linear search over all quests; the mapping is keyed by id, not by name.
		foreach (KeyValuePair<int, string> kvp in m_questURLMapping)
		{
			if (kvp.Value != name)
			{
				continue;
			}
			
			int id = kvp.Key;
			
			return id;
		}
		
		// Unknown names throw rather than return -1, so the -1 checks in GetQuestPath(string)
		// never take the empty path.
		throw new GameConfigException ("Could not get id for quest name '" + name + "'!");
	}
	
	/// <summary>
	/// Gets the quest path.
	/// </summary>
	/// <returns>The quest path.</returns>
	/// <param name="id">Identifier.</param>
	public string GetQuestPath (int id)
	{
		string questName = GetQuestName (id);
		
		if (!string.IsNullOrEmpty (questName))
		{
			return QuestPrefix + questName;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Gets the path and name of the quest prefab by a given quest name.
	/// </summary>
	/// <returns>The quest path.</returns>
	/// <param name="name">The name of the quest to search the path for.</param>
	public string GetQuestPath (string name)
	{
		int questUID = GetQuestId (name);
		
		if (questUID != -1)
		{
			return QuestPrefix + name;
		} 
		
		return string.Empty;
	}
	
	/// <summary>
	/// Determines whether the quest with the specified uid is completed.
	/// </summary>
	/// <returns><c>true</c> if this instance is quest completed; otherwise, <c>false</c>.</returns>
	/// <param name="uid">Quest instance uid.</param>
	public bool IsQuestCompleted (int uid)
	{
		return m_completedQuestsIDs.Contains (uid);
	}

	/// <summary>
	/// Gets the list of all completed quests
	/// </summary>
	/// <returns>List of completed quests</returns>
	public List< int > CompletedQuests
	{
		get
		{
			return this.m_completedQuestsIDs;
		}
	}
	
	/// <summary>
	/// Gets the amount of completed quests.
	/// </summary>
	/// <returns>The amount of completed quests.</returns>
	public int CountCompletedQuests ()
	{
		return this.m_completedQuestsIDs.Count;
	}
	
	/// <summary>
	/// Gets the active quests.
	/// </summary>
	/// <returns>The active quests, or null if there are none.</returns>
	public ReadOnlyCollection<CQuest> GetActiveQuests ()
	{
		if (m_Quests.Count > 0)
		{
			return new ReadOnlyCollection<CQuest>(m_Quests);	
		}
		return null;
	}
	
	/// <summary>
	/// Gets a quest by its unique id.
	/// </summary>
	public CQuest GetActiveQuest (int id)
	{
		foreach (CQuest q in m_Quests)
		{
			if (q.uid != id)
			{
				continue;
			}
			
			CQuest quest = q;
			
			return quest;
		}
		return null;
	}

	/// <summary>
	/// Gets the title of an active quest.
	/// </summary>
	/// <returns>The active quest title.</returns>
	/// <param name="id">Quest id.</param>
	public string GetActiveQuestTitle (int id)
	{
		CQuest quest = this.GetActiveQuest (id);
		if (quest != null)
		{
			return quest.GetTitle ();
		}
		
		// Fallback localized title when the id has no active quest.
		return CSingleton<CDralaviaLocaManager>.GetInstance ().Get(21210);
	}
	
	/// <summary>
	/// Determines whether is tutorial completed.
	/// </summary>
	/// <returns><c>true</c> if the tutorial is completed. <c>false</c>, otherwise.</returns>
	public bool IsTutorialCompleted ()
	{
		int tutorialId = this.GetLastTutorialQuestId ();
		return this.IsQuestCompleted (tutorialId);
	}

	/// <summary>
	/// Gets the last tutorial quest identifier.
	/// </summary>
	/// <returns>The last tutorial quest identifier.</returns>
	public int GetLastTutorialQuestId ()
	{
		// no calculation needed since hash is stored.
		if (m_lastTutQuestId != -1)
		{
			return m_lastTutQuestId;
		}
		
		// take the last tutorial quest from static data
		string lastTutorialMission = CRStaticDataManager.Instance.GetString ("LastTutorialQuest");
		// Rethrown with the configured name so a misspelled static data entry is easy to find.
		try
		{
			// hash name to get id
			m_lastTutQuestId = GetQuestId (lastTutorialMission);
		} 
		catch (GameConfigException)
		{
			throw new GameConfigException ("Given last tutorial quest " + lastTutorialMission + " does not exist!");
		}

		return m_lastTutQuestId;
	}

	/// <summary>
	/// Called when the game resumes from backround.
	/// </summary>
	/// <param name="data"></param>
	public void CalculateOfflineProgress (CSignInData data)
	{
			m_genericSpawner.CalculateOfflineProgress (data.timeLastUpdate);
	}

	/// <summary>
	/// Enables or disables update of quests.
	/// </summary>
	/// <param name="enabled">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public void SetQuestUpdatesEnabled (bool enabled)
	{
		m_enableQuestUpdates = enabled;
		foreach (CQuest q in m_Quests)
		{
			q.gameObject.SetActive (enabled);
		}
	}
	
	/// <summary>
	/// Raises the update manager event.
	/// </summary>
	/// <param name="aTimeElapsed">A time elapsed.</param>
	protected override void OnUpdateManager (float aTimeElapsed)
	{
		base.OnUpdateManager (aTimeElapsed);
		
		if (!updatingEnabled)
		{
			return;
		}
		
		if (m_enableQuestUpdates)
		{
			m_genericSpawner.Update ();
		}

		// get quests, that are done for removal after execution of forloop and for fetching their audiodata,
		// if quest was successful to play an end sound on QuestSucceededAudioData or QuestFailedAudioData
		List< CQuest > questsToRemove = new List< CQuest > ();
		// Removal is deferred to the second loop because m_Quests cannot be changed while it is
		// being enumerated.
		foreach (CQuest q in m_Quests)
		{
			if (q.IsDone)
			{
				// The id is recorded whether or not the quest succeeded, so failed quests also
				// count as completed for chains and tutorial checks.
				m_completedQuestsIDs.Add (q.uid);
				
				// succeded or failed
				
				if (CDralaviaGenericDelegate< Action< CQuest, bool > >.IsValid (this.OnQuestEnded))
				{
					this.OnQuestEnded.Invoke ( q, q.IsSuccessfull );
				}
				q.OnFinished ();
				
				// log KPI
				CQuestKPI questKpi = new CQuestKPI (EKPIType.QUEST_COMPLETED, q.uid, q.IsSuccessfull);
				CKPIManager.Instance.AddKPI (questKpi);
				
				questsToRemove.Add (q);
			}

			// Done quests are synced once more with their final state before they are destroyed.
			if (q.IsDirty || q.IsDone)
			{
				CSerializedQuest sq = q.Serialize ();
				
				CGameServiceManager.Instance.SyncQuest (sq);
			}
		}
		
		foreach (CQuest q in questsToRemove)
		{
			// Listeners are notified before the game object is destroyed, so they still see a live
			// quest.
			CDralaviaDebug.Log ("Removing Quest " + q + " because it is completed.");
			
			if (CDralaviaGenericDelegate< Action< CQuest > >.IsValid (this.OnQuestRemoved))
			{
				this.OnQuestRemoved.Invoke ( q );
			}
			
			m_Quests.Remove (q);
			GameObject.Destroy (q.gameObject);			

			// An ended main chain quest makes way for the next one of the chain.
			if (FindIndexOfQuestInMainChain (q.uid) != -1)
			{
				ValidateQuestChains ();
			}
		}
	}
	
	/// <summary>
	/// Returns all registered quest names.
	/// </summary>
	/// <returns>
	/// Names of all quests registered in the quest manager.
	/// </returns>
	public string[] GetQuestNames ()
	{
		// Create quest names arrary with exactly the size of registered quests.
		string[] questNames = new string[m_questURLMapping.Count];
		
		// Copy all quest names into array.
		m_questURLMapping.Values.CopyTo (questNames, 0);
		
		// Return prepared array.
		return questNames;
	}

	
	/// <summary>
	/// Called when the manager is deserialized from a stream.
	/// </summary>
	/// <param name="_Stream">Stream to read from.</param>
	public override void OnDeSerialize (Stream _Stream)
	{
		// The reader is not disposed, because that would also close the caller's stream.
		StreamReader SrReader = new StreamReader (_Stream, Encoding.UTF8);
		
		// load json from file
		JSONNode jsonData = JSON.Parse (SrReader.ReadToEnd ());
		
		// get data object from json
		CQuestManagerSerialData data = new CQuestManagerSerialData (jsonData);
		
		this.OnDeSerialize (data);
	}
	
	public void OnDeSerialize (CQuestManagerSerialData _serialData)
	{
		// Any earlier state is wiped first, so loading a save replaces it instead of merging with
		// it.
		Clear ();
		
		for (int i = 0; i < _serialData.quests.Count; i++)
		{
			CSerializedQuest seriQuest = _serialData.quests[i];
			if (seriQuest.isDone)
			{
				// only store in serialized hashtable if quest is persistent
				if (seriQuest.isPersistent)
				{
					// Add throws on a duplicate uniqueId, so a save with the same completed quest
					// twice aborts the load.
					m_serializedCompletedQuests.Add (seriQuest.uniqueId, seriQuest);
				}
				
				m_completedQuestsIDs.Add (seriQuest.uniqueId);
			}
			else
			{
				string questName = GetQuestName (seriQuest.uid);
				CQuest q = CreateQuestFromPrefab (questName);
				try
				{
					// Node ids in a save only match the prefab graph of the same version, so a
					// mismatch goes to the auto-complete fallback.
					if (seriQuest.versionNumber != q.VersionNumer)
					{
						throw new GameConfigException ("Quest version mismatch: Savegame version: " + seriQuest.versionNumber + " Current version: " + q.VersionNumer);
					}
					
					q.DeSerialize (seriQuest);

					AddQuest (q, q.IsNew);
				}
				catch (Exception e)
				{
					CDralaviaDebug.LogError ("Failed deserializing quest " + seriQuest.uid + " and trying to AUTOCOMPLETE it: " + e.ToString ());
					
					GameObject.Destroy (q.gameObject);
					q = CreateQuestFromPrefab (questName);
					// A quest that cannot be restored is recreated clean and completed at once, so
					// the player moves past it instead of being stuck.
					AddQuest (q, false); // set false here since also mission was false before.
					q.AutoComplete ();
				}
			}
		}
	}
	
	/// <summary>
	/// Called when the manager is serializable.
	/// </summary>
	/// <param name="_Stream">Stream to write to.</param>
	public override void OnSerialize (Stream _Stream)
	{
		// The writer is flushed but not disposed, which would close the caller's stream.
		StreamWriter SwWriter = new StreamWriter (_Stream, Encoding.UTF8);		
		CQuestManagerSerialData data = Serialize ();
		JSONNode json = data.ToJSON ();
		
		SwWriter.Write(json.ToString());
		SwWriter.Flush();
	}
	
	public CQuestManagerSerialData Serialize ()
	{
		CQuestManagerSerialData data = new CQuestManagerSerialData ();
		
		for (int i = 0; i < m_Quests.Count; i++)
		{
			CQuest q = m_Quests[i];
			CSerializedQuest serializedQuest = q.Serialize ();
			data.quests.Add (serializedQuest);
		}
		
		return data;
	}

	/// <summary>
	/// Reads all quests from the quests resources folder
	/// </summary>
	private void ReadQuestsFromResourcesFolder ()
	{
		GameObject[] questPrefabs = Resources.LoadAll< GameObject > (QuestPrefix);
		
		foreach (GameObject q in questPrefabs)
		{
			// The checksum of the prefab name is the quest id used in saves and chain data, so
			// renaming a prefab breaks the link to saved progress.
			int key = CChecksumCalculator.Instance.ComputeChecksum (q.name);
			
			if (!m_questURLMapping.ContainsKey (key))
			{
				// add mapping: id -> name
				m_questURLMapping.Add (key, q.name);
				CDralaviaDebug.Log ("Adding Quest '" + q.name + "' with hash '" + key + "' to index");
			}
			else
			{
				// Two names with the same checksum would share an id, so loading stops instead of
				// mixing their saves.
				throw new GameConfigException ("Quest of name: '" + q.name + "' and quest of name '" + m_questURLMapping[key] + "' produces the same hash ('" + key + "')! RENAME of one Quest is needed!");
			}
		}			
	}
	
	/// <summary>
	/// Reads the quest chains mapping from a data file into internal Lists.
	/// </summary>
	private void ReadQuestChainsData ()
	{
		// load quest chains data file.
		JSONNode json = CMiscUtils.LoadJSONFromFile (CQuestManager.QuestChainsDataPath);
		this.m_QuestChainsData = new CQuestChainsData (json);
	}
	
	/// <summary>
	/// Determines whether the given chain has an active quest.
	/// </summary>
	/// <returns>
	/// <c>true</c> if at least one given quest is active; <c>false</c> if no quest of the quest chain is active.
	/// </returns>
	/// <param name='questChain'>
	/// Quest chain to check.
	/// </param>
	private bool QuestChainHasActiveQuest (string questChain)
	{
		for (int i = 0; i < this.m_Quests.Count; i++)
		{
			CQuest cQuest = this.m_Quests[i];
			if (this.m_QuestChainsData.IsQuestInChain (cQuest.uid, questChain))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Gets the first not completed quest of the given mission chain.
	/// </summary>
	/// <returns>
	/// <c>true</c> if there are quests left in the chain, id is set; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='questChain'>Quest chain to search in.</param>
	/// <param name='id'>Quest id, -1 if returnvalue is false.</param>
	private bool GetFirstNotCompletedQuestOfChain (string questChain, out int id)
	{
		int chainLength = this.m_QuestChainsData.GetChainLength (questChain);
		for (int i = 0; i < chainLength; i++)
		{
			int chainOuest = this.m_QuestChainsData.GetQuestOfChain (questChain, i);
			if (!this.IsQuestCompleted (chainOuest))
			{
				id = chainOuest;
				return true;
			}
		}
		
		id = -1;
		return false;
	}

	/// <summary>
	/// Returns the Index of the given quest.
	/// </summary>
	/// <param name="_questId">Identifier of the quest to search for.</param>
	/// <returns>The Index of the given quest within the main chain or -1 if the quest is not part of the main chain.</returns>
	public int FindIndexOfQuestInMainChain (int _questId)
	{
		return this.m_QuestChainsData.FindIndexOfQuestInChain (_questId, "main");
	}
	
	/// <summary>
	/// Determines whether a certain quest is part of the tutorial or not.
	/// </summary>
	/// <returns><c>true</c>, if the quest is part of the tutorial, <c>false</c> otherwise.</returns>
	/// <param name="_questName">Name of the quest to check.</param>
	public bool IsTutorialQuest (string _questName)
	{
		int questId = this.GetQuestId (_questName);
		int index = this.m_QuestChainsData.FindIndexOfQuestInChain (questId, "main");
		if (index == -1)
		{
			return false;
		}
		
		int lastTutorialId = this.GetLastTutorialQuestId ();
		int indexOfLastTutorial = this.m_QuestChainsData.FindIndexOfQuestInChain (lastTutorialId, "main");

		// Every main chain quest up to and including the last tutorial quest counts as tutorial.
		// Example: tutorial end at index 4, quest at index 2 gives true.
		return index <= indexOfLastTutorial;
	}
}
