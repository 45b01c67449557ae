/*
 * Connects the game to the Skillz platform by carrying sound and music volumes and the screen
 * sleep setting across each handoff between them. The menu instance fades in, then launches Skillz
 * with one shared GameController. The static members hold state across calls: initialized,
 * musicFile and the saved SleepTimeout. OnMoveSkillzToGame saves the current sleep timeout before
 * forcing NeverSleep, and OnMoveGameToSkillz puts that saved value back, so the two calls should
 * come in pairs in that order.
 */
using CyveTix.Audio;
using UnityEngine;
using UnityEngine.UI;

public class ConnectMenu : MonoBehaviour
{

    public Image backgroundImage;
    private static GameController gameController;
    private static int SleepTimeout = UnityEngine.Screen.sleepTimeout;

    private static bool initialized = false;
    private static string musicFile;

    public static void OnSkillzInit(string music)
    {
        // Only the first call records the timeout and music; later calls change nothing.
        if (!initialized)
        {
            initialized = true;
            SleepTimeout = UnityEngine.Screen.sleepTimeout;
            OnMoveGameToSkillzVolume();
            musicFile = music;
            OnSkillzPlayMusic();
        }
    }

    public static void OnMoveSkillzToGameVolume()
    {
        // If AudioManager is not ready, the volumes stay as they are.
        if(AudioManager.IsReady)
        {
            AudioManager.SetSoundVolume(SkillzCrossPlatform.getSFXVolume());
            AudioManager.SetMusicVolume(SkillzCrossPlatform.getSkillzMusicVolume());
        }
    }

    public static void OnMoveGameToSkillzVolume()
    {
        if(AudioManager.IsReady)
        {
            SkillzCrossPlatform.setSFXVolume(AudioManager.GetSoundVolume());
            SkillzCrossPlatform.setSkillzMusicVolume(AudioManager.GetMusicVolume());
        }
    }

    public static void OnSkillzPlayMusic()
    {
        if (!string.IsNullOrEmpty(musicFile))
        {
            SkillzCrossPlatform.setSkillzBackgroundMusic(musicFile);
        }
    }

    public static void OnMoveSkillzToGame()
    {
        SleepTimeout = UnityEngine.Screen.sleepTimeout;
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
        OnMoveSkillzToGameVolume();
        AudioManager.PlayMusic(true);
    }

    public static void OnMoveGameToSkillz()
    {
        UnityEngine.Screen.sleepTimeout = SleepTimeout;
        OnMoveGameToSkillzVolume();
        AudioManager.StopMusic();
    }

    void Start()
    {
        // LaunchSkillz runs one second after the fade finishes, and Invoke looks it up by its
        // name.
        CameraShader.Instance.Fade(-0.75f, () => { Invoke("LaunchSkillz", 1); });
    }

    public void LaunchSkillz()
    {
        AudioManager.StopMusic();

        OnMoveGameToSkillzVolume();

        // The static controller is created once and used again for every later launch.
        if (gameController == null)
        {
            gameController = new GameController();
        }

        SkillzCrossPlatform.LaunchSkillz(gameController);
    }
}
