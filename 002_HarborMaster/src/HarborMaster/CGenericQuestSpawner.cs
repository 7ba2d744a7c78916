/*
 * Spawns at most one generic quest at a time, chosen at random from an XML list filtered by player
 * level. Update runs at most every UPDATE_INTERVAL_SECONDS. Whenever a generic quest is active it
 * restarts the spawn timer, so the countdown begins only after no generic quest remains. Once
 * m_SpawnTimeInSeconds have passed, SpawnNewGenericQuest checks the tutorial, the level and
 * whether a generic quest is already active, then creates one. Init must run first to load the
 * config.
 */
using System;
using System.Collections.Generic;
using Dralavia;
using Dralavia.Xml;
using UnityEngine;

namespace HarborMaster
{
	public class CGenericQuestSpawner
	{
		/// <summary>
		/// Example: with the default 30 s spawn time, checks run every 5 s, so a spawn is attempted
		/// 30 to 35 s after the timer was last reset.
		/// </summary>
		public const int UPDATE_INTERVAL_SECONDS = 5;

		/// <summary>
		/// The minimum player level for spawn a generic quest
		/// </summary>
		private int m_RequiredLevel;
		
		/// <summary>
		/// Controls if the spawn or the update logic is enabled
		/// </summary>
		public bool enabled = true;

		/// <summary>
		/// The default spawn time in seconds
		/// </summary>
		int m_SpawnTimeInSeconds = 30;

		/// <summary>
		/// The last timestamp in seconds the update ticked
		/// </summary>
		SRDateTime m_TimeOfLastUpdate = SRDateTime.Now();

		/// <summary>
		/// The last time a quest was spawn or a quest became active
		/// </summary>
		SRDateTime m_TimeOfLastSpawnOrQuestCompleted = SRDateTime.Now();

		List<CGenericQuestConfig> m_GenericQuestsToSpawn = new List<CGenericQuestConfig>();

		public void Init()
		{
			LoadConfig();
		}

		public void CalculateOfflineProgress(int _lastUpdateTime)
		{
			SRDateTime now = SRDateTime.Now();
			m_TimeOfLastSpawnOrQuestCompleted = now;

			if (_lastUpdateTime > -1)
			{
				// A negative time means no saved time, so the timer starts from now; otherwise the
				// timer resumes from the saved time.
				m_TimeOfLastSpawnOrQuestCompleted = new SRDateTime(_lastUpdateTime);
			}
		}

		private void SpawnNewGenericQuest()
		{
			// Update to the current time, so if no quest has spawned, it tries not every update loop
			m_TimeOfLastSpawnOrQuestCompleted = SRDateTime.Now();

			bool hasPassedTutorial = CQuestManager.Instance.IsTutorialCompleted();
			bool isPlayerLevelHighEnough = CPlayerManager.Instance.Level >= m_RequiredLevel;
			bool isAnyGenericActive = IsAnyGenericQuestActive();

			if (!hasPassedTutorial || !isPlayerLevelHighEnough || isAnyGenericActive)
			{
				return;
			}

			// Only entries whose level range contains the current level are candidates; an empty
			// list spawns nothing.
			List<CGenericQuestConfig> spawnChoay = GetChoayForResourceFromPlayerLevel(CPlayerManager.Instance.Level);

			if (spawnChoay.Count > 0)
			{
				// Unity's integer Random.Range excludes the upper bound, so the index lies in 0 to
				// Count - 1.
				int randomIndex = UnityEngine.Random.Range(0, spawnChoay.Count);
				CGenericQuestConfig choayEntry = spawnChoay[randomIndex];

				int questId = CQuestManager.Instance.GetQuestId(choayEntry.resource);

				if (CQuestManager.Instance.GetActiveQuest(questId) != null)
				{
					CDralaviaDebug.LogWarning("The quest " + choayEntry.resource + " cannot be spawned, because it is already active!");
					return;
				}

				CQuestManager.Instance.CreateAndAddQuest(choayEntry.resource, true);
			}
		}

		public bool IsAnyGenericQuestActive()
		{
			for (int i = 0; i < m_GenericQuestsToSpawn.Count; ++i)
			{
				string questResource = m_GenericQuestsToSpawn[i].resource;

				int questId = CQuestManager.Instance.GetQuestId(questResource);
				bool isQuestActive = CQuestManager.Instance.GetActiveQuest(questId) != null;
				if (isQuestActive)
				{
					return true;
				}
			}

			return false;
		}

		private List<CGenericQuestConfig> GetChoayForResourceFromPlayerLevel(int _playerLevel)
		{
			List<CGenericQuestConfig> spawnChoay = new List<CGenericQuestConfig>();

			for (int i = 0; i < m_GenericQuestsToSpawn.Count; ++i)
			{
				CGenericQuestConfig choayEntry = m_GenericQuestsToSpawn[i];

				// Both bounds are inclusive. Example: with range 5 to 10, levels 5 and 10 qualify
				// and 11 does not.
				bool isHighEnoughForThisQuest = _playerLevel >= choayEntry.levelRange.min;
				bool isLowEnoughForThisQuest = _playerLevel <= choayEntry.levelRange.maxInclusive;
				bool isSuited = isHighEnoughForThisQuest && isLowEnoughForThisQuest;

				if (isSuited)
				{
					spawnChoay.Add(choayEntry);
				}
			}

			return spawnChoay;
		}

		public int lastSpawnTime
		{
			get { return m_TimeOfLastSpawnOrQuestCompleted.Seconds; }
			set { m_TimeOfLastSpawnOrQuestCompleted = new SRDateTime(value); }
		}

		public void ResetInterval()
		{
			m_TimeOfLastSpawnOrQuestCompleted = SRDateTime.Now();
		}

		public void Update()
		{
			if (!enabled)
			{
				return;
			}

			SRDateTime now = SRDateTime.Now();
			bool isNotTimeForUpdate = now.Seconds - m_TimeOfLastUpdate.Seconds < UPDATE_INTERVAL_SECONDS;
			if (isNotTimeForUpdate)
			{
				return;
			}

			m_TimeOfLastUpdate = now;

			// While a generic quest is active the timer is reset each check, so the spawn delay
			// counts from when the quest ends.
			if (IsAnyGenericQuestActive())
			{
				m_TimeOfLastSpawnOrQuestCompleted = now;
			}
			
			bool isTimeForSpawnCheck = (now - m_TimeOfLastSpawnOrQuestCompleted).SecondsTotal >= m_SpawnTimeInSeconds;
			if (isTimeForSpawnCheck)
			{
				SpawnNewGenericQuest();
			}
		}

		private void LoadConfig()
		{
			XmlDocument xmldoc = XmlHelper.LoadXml("Assets/Data/Resources/Data/GenericQuests.xml");

			XmlElement rootNode = xmldoc.DocumentElement;
			XmlAttributeCollection rootAttributes = rootNode.Attributes;

			XmlNode genericQuestSpawnTimeNode = rootAttributes.GetNamedItemSafe("GenericQuestSpawnTime");
			// On a failed parse int.TryParse writes 0, replacing the default 30, and a spawn would
			// then be attempted on every 5 s check.
			int.TryParse(genericQuestSpawnTimeNode.Text, out m_SpawnTimeInSeconds);

			XmlNode genericQuestRequiredLevelNode = rootAttributes.GetNamedItemSafe("GenericQuestRequiredLevel");
			int.TryParse(genericQuestRequiredLevelNode.Text, out m_RequiredLevel);

			XmlNodeList questNodeList = rootNode.GetChildElements("genericQuest");
			CDralaviaDebug.Assert(questNodeList != null);

			foreach (XmlNode questNode in questNodeList)
			{
				CGenericQuestConfig questConfig = new CGenericQuestConfig(questNode);
				m_GenericQuestsToSpawn.Add(questConfig);
			}
		}
	}
}
