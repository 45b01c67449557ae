// Stand-in of the Skillz SDK (a tournament service). LaunchSkillz starts the match the host gave
// with SetNextMatch, as if the player had picked it in the service, and calls OnMatchWillBegin.
// Random is the match's seeded stream; scores are kept and logged; ReportFinalScore ends the match
// and the player leaves the service (OnSkillzWillExit). Volumes and background music are kept.
using UnityEngine;

public static class SkillzCrossPlatform
{
    private static SkillzSDK.Match nextMatch;
    private static int nextSeed;

    private static SkillzMatchDelegate matchDelegate;
    private static bool matchInProgress;
    private static System.Random random = new System.Random();

    private static float sfxVolume = 0.5f;
    private static float musicVolume = 0.5f;

    /// <summary>Host: the match the next LaunchSkillz starts, and its random seed.</summary>
    public static void SetNextMatch(SkillzSDK.Match match, int seed)
    {
        nextMatch = match;
        nextSeed = seed;
    }

    /// <summary>Host: the last score sent during the match.</summary>
    public static int CurrentScore { get; private set; }

    /// <summary>Host: the final score of the last match, null until one is reported.</summary>
    public static int? FinalScore { get; private set; }

    /// <summary>Host: the background music file the game gave.</summary>
    public static string BackgroundMusic { get; private set; }

    /// <summary>
    /// Without a match from the host the player stays in the service and nothing begins. A match
    /// is started once.
    /// </summary>
    public static void LaunchSkillz(SkillzMatchDelegate gameDelegate)
    {
        matchDelegate = gameDelegate;

        if (nextMatch == null)
        {
            Debug.Log("Skillz: no match to start");
            return;
        }

        SkillzSDK.Match match = nextMatch;
        nextMatch = null;

        random = new System.Random(nextSeed);
        matchInProgress = true;
        CurrentScore = 0;
        FinalScore = null;

        Debug.Log("Skillz: match \"" + match.Name + "\" begins, seed " + nextSeed);
        matchDelegate.OnMatchWillBegin(match);
    }

    public static bool IsMatchInProgress()
    {
        return matchInProgress;
    }

    public static void UpdatePlayersCurrentScore(int score)
    {
        CurrentScore = score;
        Debug.Log("Skillz: current score " + score);
    }

    public static void ReportFinalScore(int score)
    {
        CurrentScore = score;
        FinalScore = score;
        matchInProgress = false;
        Debug.Log("Skillz: final score " + score);

        matchDelegate.OnSkillzWillExit();
    }

    public static float getSFXVolume()
    {
        return sfxVolume;
    }

    public static void setSFXVolume(float volume)
    {
        sfxVolume = volume;
    }

    public static float getSkillzMusicVolume()
    {
        return musicVolume;
    }

    public static void setSkillzMusicVolume(float volume)
    {
        musicVolume = volume;
    }

    public static void setSkillzBackgroundMusic(string fileName)
    {
        BackgroundMusic = fileName;
        Debug.Log("Skillz: background music " + fileName);
    }

    /// <summary>
    /// The match's random stream: the same seed gives the same values in the same order.
    /// </summary>
    public static class Random
    {
        /// <summary>max is exclusive.</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
