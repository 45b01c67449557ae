/*
 * Wraps a persistent singleton AudioSource that loops music, with its volume saved under
 * "MusicVolume". Any volume above 0 tries to start playback, and 0 stops it, so volume doubles as
 * an on/off switch. Static members forward to Instance and quietly do nothing when it is absent.
 * Fades spawn MusicFade objects from a Resources prefab, and these push volumes back through
 * SetVolume without saving them.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
	const string MusicVolume = "MusicVolume";


	public static MusicManager Instance { get; private set; }

	public static bool IsReady { get { return Instance != null; } }

	private AudioSource audioSource;
	public float BaseVolume = 0.5f;

	/// <summary>
	/// Holds the level captured by FadeStop so FadePlay can fade back to it.
	/// </summary>
	private float fadeStopVolume;
	private GameObject musicFader;



	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			audioSource = GetComponent<AudioSource>();
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}

	void Start()
	{
		if (audioSource != null)
		{
			audioSource.loop = true;
			audioSource.volume = _GetVolume();
			// A saved volume of 0 leaves the music stopped at startup.
			if (audioSource.volume > 0f)
				audioSource.Play();
		}
	}

	public static bool IsPlaying
	{
		get
		{
			if (Instance != null && Instance.audioSource != null)
				return Instance.audioSource.isPlaying;
			return false;
		}
	}

	private void _Play()
	{
		if (audioSource != null)
		{
			AudioClip music = audioSource.clip;
			// Starts only when a clip is assigned and fully loaded; otherwise the call does
			// nothing.
			if (!audioSource.isPlaying && music != null && music.loadState == AudioDataLoadState.Loaded)
				audioSource.Play();
		}
	}

	private void _Stop()
	{
		if (audioSource != null && audioSource.isPlaying)
			audioSource.Stop();
	}

	public void MuteSound(bool mute)
	{
		audioSource.mute = mute;
	}

	public bool IsMuted
	{
		get { return audioSource.mute; }
		set
		{
			if (audioSource != null)
				audioSource.mute = value;
		}
	}

	private void _Pause()
	{
		if (audioSource != null && audioSource.isPlaying)
			audioSource.Pause();
	}


	/// <summary>
	/// Saving defaults to true; MusicFade passes false during fades.
	/// </summary>
	private void _SetVolume(float volume, bool save = true)
	{
		if (save)
			PlayerPrefs.SetFloat(MusicVolume, volume);
		if (audioSource != null)
		{
			audioSource.volume = volume;
			if (audioSource.volume > 0f)
				_Play();
			else
				_Stop();
		}
		else
			Debug.Log("AudioSource not set yet!");
	}

	private float _GetVolume()
	{
		// On first run, writes BaseVolume so the later read always finds a key.
		if (!PlayerPrefs.HasKey(MusicVolume))
			PlayerPrefs.SetFloat(MusicVolume, BaseVolume);
		return PlayerPrefs.GetFloat(MusicVolume);
	}

	public float Volume
	{
		get
		{
			if (audioSource != null)
				return audioSource.volume;
			return 0f;
		}
		set
		{
			if (audioSource != null)
			{
				audioSource.volume = value;
				if (audioSource.volume > 0f)
					_Play();
				else
					_Stop();
			}
		}
	}

	private GameObject MusicFader
	{
		get
		{
			// Loaded once and cached in musicFader.
			if (musicFader == null)
				musicFader = Resources.Load("MusicFade") as GameObject;
			return musicFader;
		}
	}


	private void FadeStop(float fadeTime = 0.5f)
	{
		fadeStopVolume = Volume;
		GameObject g = Instantiate(MusicFader);
		g.GetComponent<MusicFade>().Stop(fadeTime);
	}

	private void FadePlay(float fadeTime = 0.5f)
	{
		GameObject g = Instantiate(MusicFader);
		g.GetComponent<MusicFade>().Play(fadeStopVolume, fadeTime);
	}


	public static void Play()
	{
		if (Instance != null)
			Instance._Play();
	}

	public static void Stop()
	{
		if (Instance != null)
			Instance._Stop();
	}

	public static void Pause()
	{
		if (Instance != null)
			Instance._Pause();
	}

	public static void Resume()
	{
		if (Instance != null && Instance.audioSource != null)
			Instance.audioSource.UnPause();
	}

	public static void SetVolume(float volume, bool save = true)
	{
		if (Instance != null)
		{
			if (save)
				Debug.Log("MusicManager.SetVolume() - volume: " + volume);
			Instance._SetVolume(volume, save);
		}
	}

	public static float GetVolume()
	{
		if (Instance != null)
		{
			// Returns the saved preference rather than the live source volume, and the two differ
			// during a fade.
			Debug.Log("MusicManager.GetVolume() - volume: " + Instance._GetVolume());
			return Instance._GetVolume();
		}
		return 0f;
	}
}
