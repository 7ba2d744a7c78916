/*
 * Owns the live achievement components, keyed by their registry id, and drives them on each
 * manager update. CreateAchievement instantiates an achievement prefab under a shared parent
 * object and fills in its name, id and info from CAchievementRegistry; CreateAndAddAchievement
 * also stores it in the map. Each update ticks every achievement, hands dirty ones to the game
 * service and raises OnAchievementCompleted when one changes from not done to done. Save data goes
 * out as UTF-8 JSON and comes back through OnDeSerialize, which rebuilds the achievements from the
 * registry before applying saved state.
 */
using System;
using System.IO;
using System.Text;
using HarborMaster;
using SimpleJSON;
using UnityEngine;

namespace HarborMaster
{
	using System.Collections.Generic;
	using CAchievementMap = System.Collections.Generic.Dictionary<int, CAchievement>;

	public class CAchievementManager : CSerializableManagerBase
	{
		/// <summary>
		/// Set when the manager is added and cleared when it is removed, so Instance is null
		/// outside that span.
		/// </summary>
		static CAchievementManager ms_Instance = null;

		CAchievementMap m_Achievements = new CAchievementMap();

		public CDralaviaGenericDelegate<Action<CAchievement>> OnAchievementCompleted;
		public CDralaviaGenericDelegate<Action<CAchievement>> OnAchievementClaimed;

		GameObject m_ParentAchievementGameObject;
		bool m_UpdateAchievements = true;

		public CAchievementManager()
		{
		}
		
		public static CAchievementManager Instance
		{
			get{return ms_Instance;}
		}
		
		protected override void OnAddManager()
		{
			base.OnAddManager();
			ms_Instance = this;
		}
		
		public GameObject ParentAchievementGameObject
		{
			get
			{
				// Created on first use, and created again if the earlier one was destroyed, since
				// Unity reports destroyed objects as null.
				if(m_ParentAchievementGameObject == null)
				{
					m_ParentAchievementGameObject = new GameObject("Achievements");
				}
				return m_ParentAchievementGameObject;
			}
		}

		public CAchievement CreateAndAddAchievement(string achievementName)
		{
			CAchievement achievement = CreateAchievement(achievementName);
			AddAchievement(achievement);
			return achievement;
		}

		void AddAchievement(CAchievement a)
		{
			if (a == null)
			{
				string errMsg = "Trying to add null achievement!";
				CDralaviaDebug.LogError(errMsg);
				return;
			}

			// On a duplicate id the error is logged and the achievement already in the map is
			// kept.
			if (!m_Achievements.ContainsKey(a.uid))
			{
				m_Achievements.Add(a.uid, a);
			}
			else
			{
				CDralaviaDebug.LogError("Trying to add already existing achievement with UID: " + a.uid + ", ignoring....");
			}

		}

		public CAchievement CreateAchievement(string achievementName)
		{
			// The name serves as the Resources path under Data/Achievements and as the registry
			// key for both the id and the info.
			string resourcePath = "Data/Achievements/" + achievementName;
			GameObject fabbed = Resources.Load(resourcePath, typeof(GameObject)) as GameObject;

			GameObject achievementGameObject = UnityEngine.Object.Instantiate(fabbed) as GameObject;
			achievementGameObject.transform.parent = ParentAchievementGameObject.transform;

			int uid = CAchievementRegistry.Instance.GetAchievementId(achievementName);
			CAchievement achievement = achievementGameObject.GetComponent<CAchievement>();
			achievement.AchievementName = achievementName;
			achievement.uid = uid;
			achievement.achievementInfo = CAchievementRegistry.Instance.GetAchievementInfo(achievementName);
			return achievement;
		}

		public void RemoveAndDestroyAchievement(CAchievement achievement)
		{
			// The game object is destroyed even when the achievement was never in the map.
			if (m_Achievements.ContainsKey(achievement.uid))
			{
				m_Achievements.Remove(achievement.uid);
			}
			UnityEngine.Object.Destroy(achievement.gameObject);
		}

		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);
			
			Profiler.BeginSample("Achievements");
			foreach (KeyValuePair<int, CAchievement> p in m_Achievements)
			{
				// Read before OnUpdate so the completion event fires only on the update where
				// IsDone turns true, not on every update after.
				bool wasDone = p.Value.IsDone;
				p.Value.OnUpdate();
				// Whatever Serialize produces for a dirty achievement is handed to the game
				// service to sync.
				if (p.Value.IsDirty)
				{
					CSerializedAchievement serializedAchievement = p.Value.Serialize();
					CGameServiceManager.Instance.SyncAchievement(serializedAchievement);
				}
				if (!wasDone && p.Value.IsDone)
				{
					if (CDralaviaGenericDelegate<Action<CAchievement>>.IsValid(OnAchievementCompleted))
						OnAchievementCompleted.Invoke(p.Value);
				}
			}
			Profiler.EndSample();
		
		}

		public void NotifyAchievementClaimed(CAchievement achievement)
		{
			if (CDralaviaGenericDelegate<Action<CAchievement>>.IsValid(OnAchievementClaimed))
				OnAchievementClaimed.Invoke(achievement);
		}
		
		
		public Dictionary<int, CAchievement> ActiveAchievements
		{
			get{return m_Achievements;}
		}
		
		public Dictionary<int, CAchievement>.ValueCollection ActiveAchievementsList
		{
			get{return m_Achievements.Values;}
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			
			if (m_ParentAchievementGameObject != null)
			{
				UnityEngine.Object.Destroy(m_ParentAchievementGameObject);
			}
			
			ms_Instance = null;
		}

		public override void OnSerialize(System.IO.Stream _Stream)
		{
			CAchievementManagerSerialData serializedAchievements = Serialize();
			JSONNode jsonData = serializedAchievements.ToJSON();
			
			// Flushed so the JSON reaches the stream; the writer is not disposed, which leaves the
			// caller's stream open.
			StreamWriter writer = new StreamWriter(_Stream, System.Text.Encoding.UTF8);
			writer.Write(jsonData.ToString());
			writer.Flush();
		}
		
		public CAchievementManagerSerialData Serialize()
		{
			CAchievementManagerSerialData serialData = new CAchievementManagerSerialData();
			
			foreach (CAchievement achievement in m_Achievements.Values)
			{
				CSerializedAchievement serializedAchievement = achievement.Serialize();
				serialData.achievements.Add(serializedAchievement);
			}
			return serialData;
		}

		public override void OnDeSerialize(System.IO.Stream _Stream)
		{
			StreamReader reader = new StreamReader(_Stream, System.Text.Encoding.UTF8);
		
			string saveFile = reader.ReadToEnd();
			JSONNode saveData = JSON.Parse(saveFile);

			
			CAchievementManagerSerialData takeOverData = new CAchievementManagerSerialData(saveData);
			
			OnDeSerialize(takeOverData);
			
		}
		//----------------------Getter/Setters---------------

		/// <summary>
		/// Gets the achievement object by name
		/// </summary>
		public CAchievement GetAchievement(string name)
		{
			// Whatever id the registry returns is looked up; an id with no map entry yields null.
			int uid = CAchievementRegistry.Instance.GetAchievementId(name);
			CAchievement achievement = null;
			m_Achievements.TryGetValue(uid, out achievement);
			return achievement;
		}

		/// <summary>
		/// Gets the achievement object by unique identifier
		/// </summary>
		public CAchievement GetAchievement(int uid)
		{
			// Goes from the uid to the registry name and back to an id, so it relies on the
			// registry knowing the uid.
			string name = CAchievementRegistry.Instance.GetAchievementName(uid);
			return GetAchievement(name);
		}


		//------------------------Serialize-------------------
		public void Clear()
		{
			foreach (CAchievement achievement in m_Achievements.Values)
			{
				GameObject achievementObject = achievement.gameObject;
				GameObject.Destroy(achievementObject);
			}
			m_Achievements.Clear();
		}

		public void OnDeSerialize(CAchievementManagerSerialData _serialData)
		{
			// Everything live is destroyed and the registered set is recreated, so achievements
			// absent from the save are left in their fresh state.
			Clear();
			CAchievementRegistry.Instance.CreateRegisteredAchievements();


			for (int i = 0; i < _serialData.achievements.Count; ++i)
			{
				CSerializedAchievement serializedAchievement = _serialData.achievements[i];

				CAchievement achievement = null;
				try
				{
					// If the lookup throws, this entry is skipped and the achievement, if any,
					// keeps its fresh state.
					achievement = GetAchievement(serializedAchievement.uid);
				}
				catch (Exception e)
				{
					CDralaviaDebug.LogError("Failed getting achievement " + serializedAchievement.uid + ": " + e.ToString());
					continue;
				}

				try
				{
					// If the lookup returned null, this throws as well and is caught below, where
					// only the log runs.
					achievement.DeSerialize(serializedAchievement);
				}
				catch (Exception e)
				{
					CDralaviaDebug.LogError("Failed deserializing achievement " + serializedAchievement.uid + ": " + e.ToString());

					// achievement data is corrupted, reset it;
					if (achievement != null)
					{
						string achievementName = achievement.AchievementName;
						// Corrupt state is discarded: the achievement is replaced by a fresh
						// instance of the same name, and its node container is flagged dirty, the
						// same flag that SerializeToSaveGame clears.
						RemoveAndDestroyAchievement(achievement);
						CAchievement newAchievement = CreateAndAddAchievement(achievementName);
						newAchievement.NodeContainer.SetDirty();
					}
				}



			}

			
			// Runs after all saved state has been applied, for every achievement in the map,
			// including replaced ones.
			foreach (CAchievement a in m_Achievements.Values)
			{
				a.OnAchievementAdded();
			}
		}
		
	}
}
