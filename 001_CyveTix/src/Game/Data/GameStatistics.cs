/*
 * Loads the shared statistics definitions asset from Resources as "GameStatistics" on first use
 * and caches it. GameData and GameMode call GetStatisticsData to decide which values to store and
 * how to link them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CyveTix.Game.Data
{
    [CreateAssetMenu(fileName = "GameStatistics", menuName = "Game System/GameStatistics")]
    [System.Serializable]
    public class GameStatistics : ScriptableObject
    {
        [SerializeField]
        public List<StatisticsData> data = new List<StatisticsData>();

        [SerializeField]
        public List<StatisticsGroup> groups = new List<StatisticsGroup>();

        static GameStatistics statistics;
        public static GameStatistics Statistics
        {
            get
            {
                if (statistics == null)
                {
                    statistics = Resources.Load<GameStatistics>("GameStatistics");
                }
                return statistics;
            }
        }

        /// <summary>
        /// Linear search of the loaded asset that returns the first match or null. If Resources
        /// holds no such asset, Statistics is null and this throws NullReferenceException.
        /// </summary>
        public static StatisticsData GetStatisticsData(string Id)
        {
            foreach (StatisticsData info in Statistics.data)
            {
                if (info.Id == Id)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the shared loaded asset, not this instance's data list.
        /// </summary>
        public string[] GetStatisticsIds()
        {
            List<string> res = new List<string>();
            foreach (StatisticsData info in Statistics.data)
            {
                res.Add(info.Id);
            }
            return res.ToArray();
        }

        static GameStatistics()
        {
        }
    }
}
