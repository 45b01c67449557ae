/*
 * Serializable pair of a game id and a mode id.
 */
namespace CyveTix.Game.Data
{
    [System.Serializable]
    public class GameStatisticsReport
    {
        public string GameId;
        public string ModeId;
    }
}
