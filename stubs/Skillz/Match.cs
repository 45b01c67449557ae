// Stand-in of the Skillz SDK (a tournament service): the match the service starts. The host fills
// it in and hands it over with SkillzCrossPlatform.SetNextMatch.
using System.Collections.Generic;

namespace SkillzSDK
{
    public class Match
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Dictionary<string, string> GameParams { get; set; } = new Dictionary<string, string>();

        public bool? IsCash { get; set; }

        public float? EntryCash { get; set; }

        public int? EntryPoints { get; set; }
    }
}
