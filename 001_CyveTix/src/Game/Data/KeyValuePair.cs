namespace CyveTix.Game.Data
{
    /// <summary>
    /// A named text value kept in the Keys lists of games, modes and statistics.
    /// </summary>
    [System.Serializable]
    public class KeyValuePair
    {
        public string Key;
        public string Value;
    }
}
