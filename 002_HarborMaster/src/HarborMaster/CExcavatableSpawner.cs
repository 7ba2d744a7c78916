/*
 * Spawns rocks and trees on land over time, using per-category settings read from static data. The
 * constructor fills one CSpawnBiomCategory per category with a cap, a spawn interval and weighted
 * entity ids. lastSpawnTime is the shared state: it is seeded by CalculateOfflineProgress or by
 * the two seconds properties. Update then walks it forward to the current time in interval steps
 * and calls Spawn whenever a step crosses an interval boundary while the live count is under the
 * cap. Spawn picks a weighted random entity, sizes it from a temporary visual, finds a free land
 * position and adds the entity to CEntityManager.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace HarborMaster {

    public class CExcavatableSpawner {
        /// <summary>
        /// Update clears this flag on every run that gets past the check. Each Update call
        /// therefore does work only once until something sets the flag back to true.
        /// </summary>
        public bool m_Enabled = true;
        /// <summary>
        /// The enum values double as indexes into spawnBiomCategoryArray, and EOL is the number of
        /// categories. Rocks must stay 0 and Trees 1, because Update indexes the counts array
        /// {rocks, trees} with the same value.
        /// </summary>
        public enum ECategory {
            Rocks,
            Trees,
            EOL
        }
        /// <summary>
        /// This is a struct kept in an array, so every change goes through
        /// spawnBiomCategoryArray[i].field. Copying an element into a local variable and changing
        /// that would leave the array untouched.
        /// </summary>
        private struct CSpawnBiomCategory {
            /// <summary>
            /// This is the total of all ratios in m_EntityRatios. It is the upper bound of the
            /// random draw in GetRandomExcavatable, so the ratios do not need to add up to 1.
            /// </summary>
            public float m_EntityRatioSum;
            public int m_NumExcavatableToSpawn;
            public int m_SecondsBetweenSpawn;
            public List<CEntityRatio> 
                 m_EntityRatios;
            public SRDateTime 
                 lastSpawnTime;
        }
        private struct CEntityRatio {
            public CEntityRatio(int _type, float _ratio) {
                entityDescriptionId = _type;
                ratio = _ratio;
            }
            public int entityDescriptionId;
            public float ratio;
        }
        /// <summary>
        /// Holds one entry per category. The struct fields start at zero, and m_EntityRatioSum
        /// relies on that when it is summed up in the constructor.
        /// </summary>
        private CSpawnBiomCategory[] spawnBiomCategoryArray = new CSpawnBiomCategory[(int)ECategory.EOL];
        public CExcavatableSpawner() {
            var config = CRStaticDataManager.Instance.GetValue("ExcavationSettings");
            ECategory category = ECategory.Rocks;
            // Loop trough categories
            for (; category < ECategory.EOL; category++) {
                var catValue = config.GetValue(category.ToString());
                int catIdx = (int)category;
                // The config key is read exactly as spelled here. It sets the count below which
                // Update keeps spawning that category.
                spawnBiomCategoryArray[catIdx].m_NumExcavatableToSpawn = catValue.GetInt("NumExcavatabled");
                spawnBiomCategoryArray[catIdx].m_SecondsBetweenSpawn = catValue.GetInt("IntervalSeconds");
                var entityGroup = catValue.GetValue("Entities").ValueGroup;
                spawnBiomCategoryArray[catIdx].m_EntityRatios = new List<CEntityRatio>();
                foreach (var entityEntry in entityGroup) {
                    var ratio = entityEntry.Value.GetFloat("Ratio");
                    spawnBiomCategoryArray[catIdx].m_EntityRatios.Add(new CEntityRatio(entityEntry.Value.GetInt("EntityId"), ratio));
                    // Adds up the weights while the list is built, so the sum always matches the
                    // list.
                    spawnBiomCategoryArray[catIdx].m_EntityRatioSum += ratio;
                }
            }
        }
        /// <summary>
        /// Resets every category's spawn clock to one point in time. With -1 (or any negative
        /// value) that point is now. Otherwise it is the given seconds value. Update only makes up
        /// for time after this point.
        /// </summary>
        public void CalculateOfflineProgress(int _lastUpdateTime) {
            SRDateTime now = SRDateTime.Now();
            // Any _lastUpdateTime of 0 or more replaces the current time.
            if (_lastUpdateTime > -1) now = new SRDateTime(_lastUpdateTime);

            ECategory category = ECategory.Rocks;
            while(category < ECategory.EOL){
                spawnBiomCategoryArray[(int)category].lastSpawnTime = now;
                category++;
            }
        }
        /// <summary>
        /// Exposes the tree clock as plain seconds. The setter replaces the whole SRDateTime.
        /// </summary>
        public int LastSpawnTimeTrees {
            get {
                return spawnBiomCategoryArray[(int)ECategory.Trees].lastSpawnTime.Seconds;
            }
            set {
                spawnBiomCategoryArray[(int)ECategory.Trees].lastSpawnTime = new SRDateTime(value);
            }
        }
        public int LastSpawnTimeRocks {
            get {
                return spawnBiomCategoryArray[(int)ECategory.Rocks].lastSpawnTime.Seconds;
            }
            set {
                spawnBiomCategoryArray[(int)ECategory.Rocks].lastSpawnTime = new SRDateTime(value);
            }
        }
        public void Update() {
            // When the flag is already false, Update returns at once. Clearing the flag before the
            // tutorial check means a call made during the tutorial also uses up this run.
            if (!m_Enabled) return;
            m_Enabled = false;
            if (!CQuestManager.Instance.IsTutorialCompleted()) {
                // don't spawn anything while in the tutorial
                return;
            }
            ECategory category = ECategory.Rocks;
            // Loop trough categories
            for (; category < ECategory.EOL; category++) {

                // calculate so that lastUpdateTime is a multiple of the spawnintervall while the current time
                // is not exceeded.
                int currentTime = SRDateTime.Now().Seconds;
                // lut is the category index used for every array access in the loop.
                int lut = (int)category;
                // Caps the loop at 99 steps per category per Update, even if lastSpawnTime is
                // still far behind.
                int spawnCounter = 99;
                // The counts are fetched again on every step because each Spawn can raise them.
                while (spawnBiomCategoryArray[lut].lastSpawnTime.Seconds < currentTime) {
                    int[] numExcavatables = { CEntityManager.Instance.GetNumRocks(), CEntityManager.Instance.GetNumTrees() };
                    if (numExcavatables[lut] < spawnBiomCategoryArray[lut].m_NumExcavatableToSpawn) {
                        int interval = spawnBiomCategoryArray[lut].m_SecondsBetweenSpawn;
                        // Worked example with interval 60, lastSpawnTime 100 and now 250. Step one
                        // moves 100 to 160, and the interval index goes from 1 to 2, so one spawn.
                        // Step two moves 160 to 220, index 2 to 3, another spawn. Step three moves
                        // 220 to 280, which is clamped to 250, index 3 to 4, a third spawn. The
                        // loop then stops. That gives three spawns for the boundaries at 120, 180
                        // and 240.
                        int spawnCount = Mathf.FloorToInt(spawnBiomCategoryArray[lut].lastSpawnTime.Seconds / interval);
                        spawnBiomCategoryArray[lut].lastSpawnTime.Seconds = spawnBiomCategoryArray[lut].lastSpawnTime.Seconds + interval;
                        // The clamp keeps the clock from running ahead of now. Without it, the
                        // next Update could skip time that has not yet passed.
                        if (spawnBiomCategoryArray[lut].lastSpawnTime.Seconds > currentTime)
                            spawnBiomCategoryArray[lut].lastSpawnTime.Seconds = currentTime;

                        // Do the actual spawning
                        int newSpawnCount = Mathf.FloorToInt(spawnBiomCategoryArray[lut].lastSpawnTime.Seconds / interval);
                        // A spawn happens only when the step crossed a multiple of the interval,
                        // not on every step.
                        if (newSpawnCount > spawnCount)
                            Spawn(lut);
                    } else {
                        // Optimisation: if a sufficient amount is already spawned, continue calculation at current time
                        spawnBiomCategoryArray[lut].lastSpawnTime.Seconds = currentTime;
                        break;
                    }
                    spawnCounter--;
                    // Leaves the rest of the backlog for the next enabled Update.
                    if (spawnCounter <= 0) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Makes a weighted pick by drawing a number in [0, sum] and walking the running total
        /// until it reaches the draw. For example, with ratios 1 and 3 (sum 4), a draw of 2.5
        /// passes the first entry at 1 and picks the second at 4. A category with no entries throws
        /// GameConfigException.
        /// </summary>
        public int GetRandomExcavatable(int _Category) {
            int entityId;
            var entityList = spawnBiomCategoryArray[_Category].m_EntityRatios;
            if (entityList.Count > 0) {
                var randomRange = UnityEngine.Random.Range(0f, spawnBiomCategoryArray[_Category].m_EntityRatioSum);
                float current = 0f;
                for (int i = 0; i < entityList.Count; i++) {
                    current += entityList[i].ratio;
                    if (current >= randomRange) {
                        var entityRatio = entityList[i];
                        return entityRatio.entityDescriptionId;
                    }
                }
                // Reached only when float rounding leaves the running total just under the draw.
                // The last entry is returned in that case.
                return entityList[entityList.Count - 1].entityDescriptionId;
            } else { 
                throw new GameConfigException("No values for excatables type: " + _Category + " present!");
            }
        }
        public void Spawn(int _CategoryIdx) {
            CEntityFactory factory = CEntityFactory.Instance;

            // select which excavatable is to be spawned
            int entityDescriptionId = GetRandomExcavatable(_CategoryIdx);
            // Only stationary descriptions are used, and FindValidSpawnPosition reads their first
            // stage.
            CEntityDescriptionStationary description = factory.GetStationaryDescription(entityDescriptionId);
            // Processes entities waiting to spawn before the free position search runs.
            CEntityManager.Instance.SpawnEntitiesWaitingForSpawn();
            // find a valid spawn position
            SGridPos validPos = FindValidSpawnPosition(description);
            // Update has already moved lastSpawnTime forward before calling Spawn. A spawn skipped
            // here for lack of space is therefore not tried again for that interval.
            if (!validPos.IsValid()) {
                CDralaviaDebug.LogWarning("No free position for excavatable to spawn");
                return;
            }
            //create entity
            CEntityExacavatable excavatable = (CEntityExacavatable)factory.CreateEntity(new CEntityDescriptionContainer(description));
            excavatable.GridPosition = validPos;
            //add entity
            CEntityManager.Instance.AddEntity(excavatable);
        }
        /// <summary>
        /// The footprint comes from the size of the first stage's prefab visual. A temporary visual
        /// is built to read it and then destroyed, and that size is passed to the terrain search on
        /// land cells.
        /// </summary>
        private SGridPos FindValidSpawnPosition(CEntityDescriptionStationary desc) {
            string prefabName = desc.m_Stages[0].m_PrefabName;
            // create temp visual to get size
            CVisualStationary tempVisual = CEntityFactory.Instance.CreateBuildingVisual(prefabName);
            Vector2 size = tempVisual.Size;
            SGridPos validPos = CTerrain.Current.FindPosition(CGrid.EMapFlags.Land, (int)size.x, (int)size.y);
            // destroy temp
            UnityEngine.Object.Destroy(tempVisual.gameObject);
            return validPos;
        }
    }
} // namespace HarborMaster
