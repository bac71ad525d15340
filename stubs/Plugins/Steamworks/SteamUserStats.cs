// Stand-in for Steamworks.NET's SteamUserStats: the user's achievements and stats are kept in a file under the persistent data folder, read when RequestCurrentStats is answered and written by StoreStats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>
        /// One user's stats as stored. A stat holds ints or floats, whichever it was first set with.
        /// </summary>
        private class Store
        {
            public HashSet<string> Achievements = new HashSet<string>();
            public Dictionary<string, int> IntStats = new Dictionary<string, int>();
            public Dictionary<string, float> FloatStats = new Dictionary<string, float>();
        }

        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// The stats in memory, null until RequestCurrentStats is answered. Every getter and setter
        /// fails until then, as Steam's do.
        /// </summary>
        private static Store s_current;

        /// <summary>
        /// Achievements set since the last store, each told by a UserAchievementStored_t once stored.
        /// </summary>
        private static readonly List<string> s_achievedSinceStore = new List<string>();

        private static string storePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Steam", "UserStats-" + SteamAPI.AppId + ".json"); }
        }

        /// <summary>
        /// The stored stats come with the UserStatsReceived_t of the next pump; a store that can't be
        /// read answers k_EResultFail.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            if (SteamAPI.AppId == 0)
            {
                return false;
            }
            CallbackDispatcher.PostMadeOnDelivery(receiveStats);
            return true;
        }

        private static object receiveStats()
        {
            EResult result = EResult.k_EResultOK;
            try
            {
                s_current = File.Exists(storePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storePath), s_json) : new Store();
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to read " + storePath + ": " + e.Message);
                result = EResult.k_EResultFail;
            }
            return new UserStatsReceived_t { m_nGameID = SteamAPI.AppId, m_eResult = result };
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = s_current != null && s_current.Achievements.Contains(pchName);
            return s_current != null;
        }

        public static bool SetAchievement(string pchName)
        {
            if (s_current == null)
            {
                return false;
            }
            if (s_current.Achievements.Add(pchName))
            {
                s_achievedSinceStore.Add(pchName);
            }
            return true;
        }

        /// <summary>
        /// A stat never set reads 0; false for a float stat.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (s_current == null || s_current.FloatStats.ContainsKey(pchName))
            {
                return false;
            }
            s_current.IntStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            if (s_current == null || s_current.IntStats.ContainsKey(pchName))
            {
                return false;
            }
            s_current.FloatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (s_current == null || s_current.FloatStats.ContainsKey(pchName))
            {
                return false;
            }
            s_current.IntStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (s_current == null || s_current.IntStats.ContainsKey(pchName))
            {
                return false;
            }
            s_current.FloatStats[pchName] = fData;
            return true;
        }

        /// <summary>
        /// Writes the stats in memory to the store. The next pump brings a UserStatsStored_t with the
        /// outcome, and a UserAchievementStored_t for each achievement set since the last store.
        /// </summary>
        public static bool StoreStats()
        {
            if (s_current == null)
            {
                return false;
            }
            EResult result = EResult.k_EResultOK;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(storePath));
                File.WriteAllText(storePath, JsonSerializer.Serialize(s_current, s_json));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to write " + storePath + ": " + e.Message);
                result = EResult.k_EResultFail;
            }
            uint appId = SteamAPI.AppId;
            CallbackDispatcher.Post(new UserStatsStored_t { m_nGameID = appId, m_eResult = result });
            if (result == EResult.k_EResultOK)
            {
                foreach (string name in s_achievedSinceStore)
                {
                    CallbackDispatcher.Post(new UserAchievementStored_t { m_nGameID = appId, m_rgchAchievementName = name });
                }
                s_achievedSinceStore.Clear();
            }
            return true;
        }

        /// <summary>
        /// Zeroes every stat, and with bAchievementsToo clears the achievements, then stores.
        /// </summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (s_current == null)
            {
                return false;
            }
            s_current.IntStats.Clear();
            s_current.FloatStats.Clear();
            if (bAchievementsToo)
            {
                s_current.Achievements.Clear();
                s_achievedSinceStore.Clear();
            }
            return StoreStats();
        }

        internal static void Unload()
        {
            s_current = null;
            s_achievedSinceStore.Clear();
        }
    }
}
