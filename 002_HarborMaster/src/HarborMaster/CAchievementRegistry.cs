using Dralavia.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{
    /// <summary>
    /// Singleton class that provides methods to register and unregister
    /// achievements.
    /// </summary>
    public class CAchievementRegistry
    {
        /// <summary>
        /// Built eagerly when the class is first touched, so the XML load and resource hashing in
        /// the constructor run at that moment; a config error thrown there surfaces as a type
        /// initializer failure.
        /// </summary>
        private static readonly CAchievementRegistry instance = new CAchievementRegistry();

        // files
        public const string AchievementResourceRegistryPath = "Data/AchievementsRegistry.xml";
        public const string AchievementAssetRegistryPath = "/Data/Resources/Data/AchievementsRegistry.xml";
        public const string AchievementDirResourcePathPrefix = "Data/Achievements/";
        public const string AchievementDirAssetPathPrefix = "/Data/Resources/Data/Achievements/";
        public const string AchievementAssetPathPrefix = "/Data/Resources/Data/Achievements/";

        // hashes
        private Dictionary<int, string> achievementHashes = new Dictionary<int, string>();

        // data
        private List<CAchievementInfo> achievementInfos = new List<CAchievementInfo>();

        /// <summary>
        /// Public default constructor.
        /// </summary>
        public CAchievementRegistry()
        {
            // calculate hashes for achievement names
            CalculateHashes();

            // read in the achievement data
            this.ReadAchievementRegistry();
        }

        /// <summary>
        /// List of achievement information.
        /// </summary>
        public List<CAchievementInfo> AchievementInfos
        {
            get { return achievementInfos; }
        }

        /// <summary>
        /// Single instance of the registry.
        /// </summary>
        public static CAchievementRegistry Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Read the achievement registry from file. Called in the default constructor.
        /// </summary>
        private void ReadAchievementRegistry()
        {
            // Loads through the asset path, not the resource path, so this read depends on the
            // asset file location rather than on Resources.
            XmlDocument xmlDoc = XmlHelper.LoadXml(AchievementAssetRegistryPath);
            XmlElement xmlElement = xmlDoc.DocumentElement;

            // Clearing first lets a repeated call (as from UpdateRegistry) rebuild the list
            // instead of appending duplicates.
            achievementInfos.Clear();

            int sortIndex = 0;

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                CAchievementInfo info = new CAchievementInfo(xmlNode);

                // Sort indices follow document order of the child nodes, starting at 0 with no
                // gaps; entries added later through RegisterAchievement do not get one here.
                info.sortIndex = sortIndex;
                sortIndex++;

                achievementInfos.Add(info);
            }
        }

        /// <summary>
        /// Checks if an achievement has been registered.
        /// </summary>
        /// <param name="achievementName"></param>
        /// <returns></returns>
        public bool ContainsAchievement(string achievementName)
        {
            foreach (CAchievementInfo info in this.achievementInfos)
            {
                if (info.PrefabName == achievementName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Add every enabled registered achievement to the achievement manager.
        /// </summary>
        public void CreateRegisteredAchievements()
        {
            // Creation needs a live manager; failing loudly beats silently skipping every
            // achievement.
            if (CAchievementManager.Instance == null)
            {
                throw new GameLogicException("Trying to create registered achievement when there is no Achievement Manager!");
            }

            foreach (CAchievementInfo info in this.achievementInfos)
            {
                if (info.Enabled == true)
                {
                    CAchievementManager.Instance.CreateAndAddAchievement(info.PrefabName);
                }
            }
        }

        /// <summary>
        /// Adds a new achievement into the registry. The changes are not saved to file.
        /// </summary>
        /// <param name="achievementName"></param>
        public void RegisterAchievement(string achievementName, bool enabled)
        {
            // Names are unique by PrefabName; a duplicate request is ignored, not an error.
            if (this.ContainsAchievement(achievementName) == false)
            {
                CAchievementInfo monAchievement = new CAchievementInfo(achievementName, enabled);
                this.achievementInfos.Add(monAchievement);
            }
        }

        /// <summary>
        /// Saves the data in the registry.
        /// </summary>
        public void WriteRegistry()
        {
            XmlElement xmlElem = new XmlElement(null);

            xmlElem.Name = "achievementRegistry";
            xmlElem.InnerText = string.Empty;

            XmlDocument xmlDoc = new XmlDocument(xmlElem);

            foreach (CAchievementInfo info in this.achievementInfos)
            {
                info.Serialize(xmlElem);
            }

            xmlDoc.Save(Application.dataPath + AchievementAssetRegistryPath);
        }

        /// <summary>
        /// Use the given list of names to update the file.
        /// </summary>
        public void UpdateRegistry(string[] achievementNames)
        {
            // Starts from the file contents, so any unsaved in-memory registrations are discarded
            // before merging.
            this.ReadAchievementRegistry();

            foreach (string name in achievementNames)
            {
                if (this.ContainsAchievement(name) == false)
                {
                    this.RegisterAchievement(name, true);
                }
            }

            // A list copy gives Contains lookups for the pruning pass below; duplicate names in
            // the input are harmless.
            List<string> achievementNamesList = new List<string>(achievementNames);

            // Removal is collected first because removing from achievementInfos while enumerating
            // it would throw.
            List<CAchievementInfo> toClear = new List<CAchievementInfo>();

            // remove the inactive ones from registry
            foreach (CAchievementInfo info in this.achievementInfos)
            {
                if (achievementNamesList.Contains(info.PrefabName) == false)
                {
                    toClear.Add(info);
                }
            }

            while (toClear.Count > 0)
            {
                achievementInfos.Remove(toClear[toClear.Count - 1]);
                toClear.RemoveAt(toClear.Count - 1);
            }

            // Persists the merged list, so entries not named in achievementNames are gone from the
            // file too.
            this.WriteRegistry();
        }

        /// <summary>
        /// Goes through the achievement list and recalculates the hash values.
        /// </summary>
        public void CalculateHashes()
        {
            // Keys come from the prefab names under the resource folder, independent of what the
            // XML registry lists.
            GameObject[] achievements = Resources.LoadAll<GameObject>(AchievementDirResourcePathPrefix);

            achievementHashes.Clear();

            foreach (GameObject achievement in achievements)
            {
                int hashKey = CChecksumCalculator.Instance.ComputeChecksum(achievement.name);

                if (achievementHashes.ContainsKey(hashKey) == false)
                {
                    achievementHashes.Add(hashKey, achievement.name);
                }
                else
                {
                    // Ids must map to exactly one name, so a checksum collision stops loading
                    // instead of letting one achievement shadow another.
                    throw new GameConfigException("Achievement of name: '" + achievement.name
                        + "' and Achievement of name '" + achievementHashes[hashKey] + "' produces the same hash ('" + hashKey + "')! RENAME of one Achievement is needed!");
                }
            }
        }

        /// <summary>
        /// Get the achievement names as a string array.
        /// </summary>
        /// <returns></returns>
        public string[] GetAchievementNames()
        {
            // Order follows the dictionary's enumeration, not the registry's sort order.
            string[] result = new string[achievementHashes.Count];
                
            achievementHashes.Values.CopyTo(result, 0);

            return result;
        }

        /// <summary>
        /// Gets all achievement ids (hashes).
        /// </summary>
        /// <returns>Achievement ids.</returns>
        public IEnumerable<int> GetAllAchievementIds()
        {
            // Returns the live key collection, which changes if CalculateHashes runs again.
            return achievementHashes.Keys;
        }

        /// <summary>
        /// Get the achievement hashed name for a given hash id.
        /// </summary>
        /// <returns></returns>
        public string GetAchievementName(int hash)
        {
            if (achievementHashes.ContainsKey(hash) == false)
            {
                throw new GameConfigException("An achievement with hash value" + hash + " was not registered!");
            }

            return achievementHashes[hash];
        }

        /// <summary>
        /// Gets the alvario id for the achievement.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        public int GetAchievementAlvarioId(int hash)
        {
            string name = this.GetAchievementName(hash);

            foreach (CAchievementInfo info in this.achievementInfos)
            {
                if (info.PrefabName == name)
                {
                    return info.AlvarioId;
                }
            }

            // -1 means the hash is known but the name has no registry entry; an unknown hash
            // throws in GetAchievementName instead.
            return -1;
        }

        /// <summary>
        /// Get the achievement info for a given achievement name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CAchievementInfo GetAchievementInfo(string name)
        {
            foreach (CAchievementInfo info in this.achievementInfos)
            {
                if (info.PrefabName == name)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the achievement id for a given achievement name.
        /// </summary>
        /// <returns></returns>
        public int GetAchievementId(string name)
        {
            // Linear reverse lookup over all hashes; throws rather than returning a sentinel when
            // the name is absent.
            foreach (KeyValuePair<int, string> pair in this.achievementHashes)
            {
                if (pair.Value == name)
                {
                    return pair.Key;
                }
            }

            throw new GameConfigException("Could not get id for Achievement name '" + name + "'!"); 
        }
    }
}
