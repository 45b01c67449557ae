namespace CyveTix.Game.Data
{
    /// <summary>
    /// A group of statistics, named by the GroupId of the statistics in it.
    /// </summary>
    [System.Serializable]
    public class StatisticsGroup
    {
        public string Id = "";
    }
}
