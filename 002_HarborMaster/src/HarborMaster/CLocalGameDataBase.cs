/*
 * Keeps the player's game state as a CSerializedGame and persists it as one JSON string in
 * PlayerPrefs under the key "localDB". Init restores it from that key. When the key is missing,
 * Init builds the state from a static default data set, and in either case it builds
 * dummyGameForVisit from data set 1. The Sync methods merge incoming JSON into game and only mark
 * it dirty. The next Update call writes the whole state back with a single SaveDB, so several
 * syncs between two updates cost one write. ClearDB deletes the key and turns saving off by
 * clearing enabled.
 */
namespace HarborMaster
{
	using SimpleJSON;
	using UnityEngine;

	public class CLocalGameDataBase
	{
		//#########################################################################################################################################################
		// members
		//#########################################################################################################################################################
		private bool m_IsDirty = false;
		public CSerializedGame game = new CSerializedGame();
		public CSerializedGame dummyGameForVisit = new CSerializedGame();
		/// <summary>
		/// While false, Update skips saving, so sync changes stay in memory only; ClearDB sets it
		/// false so the deleted key is not written back by the next Update.
		/// </summary>
		public bool enabled = true;

		//#########################################################################################################################################################
		// interface
		//#########################################################################################################################################################
		public void Init()
		{
			// LoadDB fills game from PlayerPrefs and reports only whether the "localDB" key
			// existed, not whether the stored JSON held a complete game.
			bool succ = LoadDB();

			if (!succ)
			{
				CDralaviaDebug.LogInfo("No local game database found. Loading default data.");
			   
				// Outside the editor the data set is always 0; in the editor the static data entry
				// "EditorDefaultDataSet" chooses it, e.g. a value of 2 loads default data set 2.
				int defaultDataSet = 0;
				if(CDralaviaAppInfo.IsInEditor())
				{
					defaultDataSet = CRStaticDataManager.Instance.GetInt("EditorDefaultDataSet");					
				}
			   
				CDralaviaDebug.Log("Loading default data set: " + defaultDataSet);
			   
				game = LoadDatasetFromStaticData(defaultDataSet);
			}

			// Built on every Init, also when a saved game was found;
			// CLocalGameServiceRequest.RequestForeignHarbor answers visits with this game.
			dummyGameForVisit = LoadDatasetFromStaticData(1);
		}

		/// <summary>
		/// Loads default data from static data via XML to represent a standard user game state
		/// </summary>
		/// <param name="defaultDataSet"></param>
		/// <returns></returns>
		private CSerializedGame LoadDatasetFromStaticData(int defaultDataSet)
		{
			// Sections whose manager returns no default JSON keep whatever a fresh CSerializedGame
			// holds, so a data set may define only some of entities, quests, inventory, player and
			// harbor.
			CSerializedGame result = new CSerializedGame();

			//set up entities
			SimpleJSON.JSONNode node = CEntityManager.Instance.GetDefaultDataAsJSON(defaultDataSet);
			if (node != null)
			{
				// Stationaries and ships are both taken from the entity manager's single default
				// node.
				var saveData = new CEntityManagerSerialData(node);
				result.stationaries = saveData.stationaries;
				result.ships = saveData.ships;
			}

			//set up quests
			SimpleJSON.JSONNode qnode = CQuestManager.Instance.GetDefaultDataAsJSON(defaultDataSet);
			if (qnode != null)
			{
				var saveData = new CQuestManagerSerialData(qnode);
				result.quests = saveData.quests;
			}

			//set up inventory
			SimpleJSON.JSONNode inode = CInventoryManager.Instance.GetDefaultDataAsJSON(defaultDataSet);
			if (inode != null)
			{
				var saveData = new CInventoryManagerSerialData(inode);
				result.inventory = saveData.inventory;
			}

			//set up player
			SimpleJSON.JSONNode pnode = CPlayerManager.Instance.GetDefaultDataAsJSON(defaultDataSet);
			if (pnode != null)
			{
				result.player = new CSerializedPlayer(pnode);
			}

			//set up harbor
			SimpleJSON.JSONNode hnode = CHarborManager.Instance.GetDefaultDataAsJSON(defaultDataSet);
			if (hnode != null)
			{
				result.harbor = new CSerializedHarbor(hnode);
			}

			return result;
		}

		//#########################################################################################################################################################
		// handling sync messages from server
		//#########################################################################################################################################################
		#region synchronization with server ...
		//=========================================================================================================================================================
		public void SyncPlayerData(SimpleJSON.JSONNode _node)
		{
			// Updates the existing player object in place rather than replacing it, passing false
			// to FromJSON as list updates of existing entries do.
			game.player.FromJSON(_node, false);
			m_IsDirty = true;
		}


		//=========================================================================================================================================================
		public void SyncPreferencesData(SimpleJSON.JSONNode _node)
		{
			game.preferences.FromJSON(_node, false);
			m_IsDirty = true;
		}


		//=========================================================================================================================================================
		public void SyncHarborData(SimpleJSON.JSONNode _node)
		{
			game.harbor.FromJSON(_node, false);
			m_IsDirty = true;
		}


		//=========================================================================================================================================================
		public void SyncStationaryData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedStationary>(game.stationaries, _node);
		}


		//=========================================================================================================================================================
		public void SyncQuestData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedQuest>(game.quests, _node);
		}


		//=========================================================================================================================================================
		public void SyncInventoryData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedInventoryEntry>(game.inventory, _node);
		}


		//=========================================================================================================================================================
		public void SyncWorldLocationProgress(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedWorldLocationProgress>(game.worldLocationProgress, _node);
		}


		//=========================================================================================================================================================
		public void SyncGarageData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedGarageEntity>(game.garage, _node);
		}

		//=========================================================================================================================================================
		public void SyncAchievementData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedAchievement>(game.achievements, _node);
		}

		//=========================================================================================================================================================
		public void SyncShipData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedShip>(game.ships, _node);
		}

		//=========================================================================================================================================================
		public void SyncProducerData(SimpleJSON.JSONNode _node)
		{
			SyncGenericEntityList<CSerializedProducer>(game.producers, _node);
		}
		#endregion

		//#########################################################################################################################################################
		// Main updates
		//#########################################################################################################################################################
		#region Updates...
		//=========================================================================================================================================================
		public void Update()
		{
			if (!enabled)
				return;

			// Writes at most once per call, however many syncs marked the state dirty since the
			// last call; the flag is cleared only after SaveDB returns, so a save that throws
			// leaves it set for the next call.
			if (m_IsDirty)
			{
				SaveDB();
				m_IsDirty = false;
			}
		}


		//=========================================================================================================================================================
		public string GetLastSavedDB()
		{
			// Returns the raw stored JSON text, or an empty string when nothing was saved yet or
			// ClearDB removed the key.
			if (PlayerPrefs.HasKey("localDB"))
			{
				var md = PlayerPrefs.GetString("localDB");
				return md;
			}
			return string.Empty;
		}


		//=========================================================================================================================================================
		private void SaveDB()
		{
			// Serialises the whole game on every save, not just the parts changed by the last
			// syncs.
			JSONNode root = game.ToJSON();
			SaveDB(root);
		}


		//=========================================================================================================================================================
		public void SaveDB(JSONNode _node)
		{
			// Same key that LoadDB, GetLastSavedDB and ClearDB use, so any node passed here
			// replaces the stored game and is what the next Init loads; this overload does not
			// check enabled and still writes after ClearDB.
			string key = "localDB";
			string data = _node.ToString();
			PlayerPrefs.SetString(key, data);
		}

		//=========================================================================================================================================================
		private bool LoadDB()
		{
			if (PlayerPrefs.HasKey("localDB"))
			{
				var md = PlayerPrefs.GetString("localDB");
				CDralaviaDebug.Log("Loading local game database: " + md);
				var root = JSON.Parse(md);
				// Fills the existing game object from the parsed root instead of creating a new
				// one.
				game.FromJSON(root);
				return true;
			}
			else
			{
				CDralaviaDebug.Log("No local game database found.");
				return false; // Spiel laeuft ohne LocalDB
			}
		}


		//=========================================================================================================================================================
		public void ClearDB()
		{
			enabled = false;
			string key = "localDB";
			PlayerPrefs.DeleteKey(key);
			CDralaviaDebug.LogWarning("Local game database cleared and disabled. Please Restart the game.");
		}


		//=========================================================================================================================================================
		private void SyncGenericEntityList<T>(CSerializedEntityList<T> _lst, SimpleJSON.JSONNode _node) where T : ISerializable, new()
		{
			// Each element of _node is one entity record. A throwaway T is parsed first only to
			// read its uniqueId and destroyed flag. A destroyed record removes the entry with that
			// id, a known id updates the stored entry in place, and an unknown id is parsed again
			// into a new T with FromJSON(node, true) and appended. Example: records for id 7
			// (stored), 9 (destroyed) and 12 (not stored) update 7, remove 9 and add 12.
			int uid;
			for (int i = 0; i < _node.Count; ++i)
			{
				var node = _node[i];
				var ser = new T();
				ser.FromJSON(node, false);

				uid = ser.uniqueId;

				// A destroyed record is never inserted or updated; only the removal by its id is
				// attempted.
				if (ser.destroyed)
				{
					CDralaviaDebug.Log("DB: Deleting " + typeof(T) + ":" + uid);
					_lst.RemoveByUID(uid);
					continue;
				}

				var exist = _lst.GetByUID(uid);
				if (exist != null)
				{
					CDralaviaDebug.Log("DB: Updating " + typeof(T) + ":" + uid);
					exist.FromJSON(node, false);
				}
				else
				{
					CDralaviaDebug.Log("DB: Inserting " + typeof(T) + ":" + uid);
					var e = new T();
					e.FromJSON(node, true);
					_lst.Add(e);
				}
			}
			// Set even when _node has no elements, so an empty list still causes a full save on
			// the next Update.
			m_IsDirty = true;

		}
		#endregion

	}
}
