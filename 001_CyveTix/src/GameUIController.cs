/*
 * Holds the current game mode, and each assignment to Mode stores the old value in prev_mode and
 * then calls the static ModeChanged delegate with both values. Awake sets SceneLoaded.
 */
using UnityEngine;

public class GameUIController : MonoBehaviour
{
    public enum GameMode
    {
        None,
        SceneLoaded,
        LevelLoad,
        LevelSave,
        Playing,
        Pause,
    }

    public delegate void GameModeChanged(GameMode prev, GameMode mode);
    public GameMode prev_mode = GameMode.None; 
    public GameMode curr_mode = GameMode.None; 
    public GameMode Mode
    {
        // This fires even when the new value equals the current one, and in that case prev_mode
        // ends up equal to curr_mode.
        set { 
            prev_mode = curr_mode;
            curr_mode = value; 

            if (ModeChanged != null)
            {
                ModeChanged(prev_mode, curr_mode);
            }
        }
        get
        {
            return curr_mode;
        }
    }

    public static GameModeChanged ModeChanged;

    public virtual void ModeChangeEnded(GameMode mode)
    {
    }

    void Awake()
    {
        Mode = GameMode.SceneLoaded;
    }
}
