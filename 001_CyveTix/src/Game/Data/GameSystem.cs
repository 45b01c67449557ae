using System.Collections.Generic;

namespace CyveTix.Game.Data
{
    /// <summary>
    /// The statistics above the games. A GameData falls back to them when a stat is not its own,
    /// and nothing stands above the system.
    /// </summary>
    [System.Serializable]
    public class GameSystem : IStatisticsValueFinder
    {
        public List<StatisticsValue> Statistics = new List<StatisticsValue>();

        /// <summary>
        /// Returns null on a miss.
        /// </summary>
        public StatisticsValue Find(string id)
        {
            foreach (StatisticsValue val in Statistics)
            {
                if (string.Equals(id, val.Id))
                {
                    return val;
                }
            }
            return null;
        }

        public IStatisticsValueFinder GetOwner()
        {
            return null;
        }
    }
}
