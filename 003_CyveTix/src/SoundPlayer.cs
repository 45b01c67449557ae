/*
 * Plays one-shot sounds by cloning a prefab loaded from Resources as "SoundPlayer". Each clone
 * survives scene loads and destroys itself once its source stops. Delayed clones count down in
 * Update before playing. The name-only PlaySound overload sends the clip to AudioManager instead
 * of cloning. A static mute flag blocks new plays.
 */
using UnityEngine;
using CyveTix.Audio;

[RequireComponent (typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
	/// <summary>
	/// Holds the loaded prefab asset, not a scene object; every sound is a clone of it.
	/// </summary>
	static SoundPlayer instance = null;
	bool running = false;
	bool delayed = false;
	float Delay;
	float Volume;
	static bool _muted = false;
	AudioSource audioSource;

	static SoundPlayer Create()
	{
		if (instance == null)
		{
			instance = Resources.Load<SoundPlayer> ("SoundPlayer");
			// Sets the field on the prefab itself; the delayed overload reads the prefab source's
			// mute state through it.
			instance.audioSource = instance.GetComponent<AudioSource>();
		}
		return instance;
	}

	public AudioClip Clip { get; private set; }

    public static void PlaySound (string name, float volume=1f)
	{
		AudioClip audioClip = SoundList.Instance [name];
		if (audioClip != null)
        {
			AudioManager.PlaySound(audioClip, volume);
		}
	}

	public static void PlaySound (int index, float volume=1f)
	{
		AudioClip audioClip = SoundList.Instance [index];
		if (audioClip != null)
        {
			PlaySound(audioClip, volume);
		}
	}

	public static void PlaySound (AudioClip sound, float volume=1f)
	{
		if (_muted == false)
		{
			if (Create () != null)
			{
				// The clone's own Awake fetches its AudioSource, so the copy plays on its own
				// source.
				SoundPlayer sp = GameObject.Instantiate (instance);
				sp.Clip = sound;
				sp.Volume = volume;
				sp.Play ();
			}
		}
	}

	public static void PlaySound (AudioClip sound, float delay, float volume=1f)
	{
		if (_muted == false)
		{
			// Delayed plays are also skipped when the prefab's AudioSource is muted.
			if (Create () != null && instance.audioSource.mute == false)
			{
				SoundPlayer sp = GameObject.Instantiate (instance);
				sp.Clip = sound;
				sp.Volume = volume;
				sp.Delay = delay;
				sp.delayed = true;
			}
		}
	}

	public static void PlaySound (string name, float delay, float volume=1f)
	{
		AudioClip audioClip = SoundList.Instance [name];
		if (audioClip != null)
        {
			PlaySound(audioClip, delay, volume);
		}
	}

	void Play ()
	{
		running = true;
		// If mute turns on between scheduling and firing, running is set but nothing plays, so the
		// next Update sees a stopped source and destroys the clone.
		if (_muted == false)
		{
			delayed = false;
			audioSource.PlayOneShot(Clip, Volume);
		}
	}
	
	public static bool IsMuted { get { return _muted; } }

	public static void MuteSound (bool mute)
	{
		_muted = mute;
	}

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// Once running is set, the delay branch is never reached again.
		if (running)
		{
			if (audioSource.isPlaying == false)
			{
				Destroy(gameObject);
			}
		}
		else if (delayed)
		{
			Delay -= Time.deltaTime;
			if (Delay <= 0f)
			{
				Play();
			}
		}
	}
}
