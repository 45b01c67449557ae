/*
 * Holds match and game options as static properties stored in PlayerPrefs, each with a default
 * when unset: 180 s timer, board size 8, 5 colors, rotation and suit off. The how-to-play flag
 * stores the app version string, so installing a different version counts as not watched and shows
 * the help again. Awake keeps the first instance across scene loads and runs the one-time engine
 * and promotion setup only for it; any later copy destroys its own game object, so the setup never
 * repeats.
 */
using UnityEngine;

using System;

using CyveTix.Game.Utility;
using CyveTix.Game.CrossPromotion;

public class GameSettings : MonoBehaviour
{
    public static GameSettings Instance { get; private set; }

    public static bool IsHowToPlayWatched()
    {
        return (string.Equals(PlayerPrefs.GetString("HowToPlayWatched", ""), Application.version));
    }

    public static void HowToPlayWatched()
    {
        PlayerPrefs.SetString("HowToPlayWatched", Application.version);
    }

    public static string MatchName
    {
        get { return PlayerPrefs.GetString("match_name", "Practice Match"); }
        set { PlayerPrefs.SetString("match_name", value); }
    }

    public static string MatchDesc
    {
        get { return PlayerPrefs.GetString("match_desc", "First challenge!"); }
        set { PlayerPrefs.SetString("match_desc", value); }
    }

    public static int MatchTime
    {
        get { return PlayerPrefs.GetInt("match_timer", 180); }
        set { PlayerPrefs.SetInt("match_timer", value); }
    }

    public static int BoardSize
    {
        get { return PlayerPrefs.GetInt("board_size", 8); }
        set { PlayerPrefs.SetInt("board_size", value); }
    }

    public static bool AllowRotation
    {
        // Booleans are stored as ints, and only the value 1 reads as true.
        get { return PlayerPrefs.GetInt("rotate_allowed", 0) == 1; }
        set { PlayerPrefs.SetInt("rotate_allowed", (value) ? 1 : 0); }
    }

    public static bool UseSuit
    {
        get { return PlayerPrefs.GetInt("suit", 0) == 1; }
        set { PlayerPrefs.SetInt("suit", (value) ? 1 : 0); }
    }

    public static int BestScore
    {
        set { PlayerPrefs.SetInt("PlayerBest", value); }
        get { return PlayerPrefs.GetInt("PlayerBest", 0); }
    }

    public static int ColorCount
    {
        get { return PlayerPrefs.GetInt("color_count", 5); }
        set { PlayerPrefs.SetInt("color_count", value); }
    }


    private void Awake ()
    {
        if(Instance == null)
    	{
    		Instance = this;
            
            GameUtility.InitUnitySettings();

    		DontDestroyOnLoad(gameObject);

            CrossPromo.Init();
            
        } else {
		    Destroy(gameObject);
	    }
    }
}
