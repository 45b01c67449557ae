/*
 * Keeps a persistent singleton that stores a volume under "SoundVolume" and applies it to
 * AudioListener.volume, which scales every sound the listener hears, music included. AudioManager
 * saves and reads the same PlayerPrefs key for its mixer sound volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	const string SoundVolume = "SoundVolume";

	public static SoundManager Instance { get; private set; }

	public static bool IsReady { get { return Instance != null; } }

	public float BaseVolume = 0.5f;


	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}

	void Start()
	{
		if (Instance != null)
		{
			// Applies the stored value at startup.
			AudioListener.volume = _GetVolume();
		}
	}

	void _SetVolume(float volume)
	{
		PlayerPrefs.SetFloat(SoundVolume, volume);
		AudioListener.volume = volume;
	}

	float _GetVolume()
	{
		// On first run, stores BaseVolume, which also sets the listener volume through _SetVolume.
		if (!PlayerPrefs.HasKey(SoundVolume))
			_SetVolume(BaseVolume);
		return PlayerPrefs.GetFloat(SoundVolume);
	}

	public static void SetVolume(float volume)
	{
		if (Instance != null)
		{
			Debug.Log("SoundManager.SetVolume() - volume: " + volume);
			Instance._SetVolume(volume);
		}
	}

	public static float GetVolume()
	{
		if (Instance != null)
		{
			Debug.Log("SoundManager.GetVolume() - volume: " + Instance._GetVolume());
			// Reads the saved preference, not AudioListener.volume.
			return Instance._GetVolume();
		}
		return 0f;
	}
}
