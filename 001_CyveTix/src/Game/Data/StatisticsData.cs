namespace CyveTix.Game.Data
{
    /// <summary>
    /// Definition of one statistic in the GameStatistics asset. A calculated statistic (any
    /// CalculationType but None) is computed from the statistics named by ElementA and ElementB.
    /// </summary>
    [System.Serializable]
    public class StatisticsData
    {
        public string Id = "";
        public string GroupId = "";
        public ValueSort Sort;
        public ValueType ValueType;
        public ValueCalculation CalculationType;
        public string ElementA = "";
        public string ElementB = "";
        public string Format = "";

        /// <summary>
        /// A statistic with a group sums the mode statistics whose Id is its GroupId.
        /// </summary>
        public bool HasGroup
        {
            get
            {
                return !string.IsNullOrEmpty(GroupId);
            }
        }
    }
}
