/*
 * Manages sound effects and music through one persistent singleton. Sound effects play on a fixed
 * pool of AudioMixerSound clones created in Awake, and music plays on a single AudioSource.
 * Playing a sound takes an idle clone from a queue. The clone puts itself back through
 * AddMixerSound once its clip ends, and requests made while the queue is empty are dropped.
 * Volumes are kept in PlayerPrefs as linear 0..1 values and sent to the AudioMixer as decibels.
 * Every public static call checks IsReady before forwarding to the instance, so calls made before
 * Awake or after the singleton is gone do nothing, or return 0 or false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace CyveTix.Audio
{
	[RequireComponent (typeof(AudioMixer)), RequireComponent (typeof(AudioSource))]
	public class AudioManager : MonoBehaviour
	{
		/// <summary>
		/// Prefab that Awake clones SoundBufferSize times, with each clone parented under this
		/// object.
		/// </summary>
		public AudioMixerSound mixerSound;
		public AudioMixer audioMixer;
		public AudioSource musicSource;

		/// <summary>
		/// Read only in Awake, so it fixes how many sound effects can sound at once; changing it
		/// later has no effect on the pool.
		/// </summary>
		public int SoundBufferSize = 8;
		public float BaseSoundVolume = 0.5f;
		public float BaseMusicVolume = 0.5f;

		public static AudioManager Instance { get; private set; }
		
		public static bool IsReady { get { return Instance != null; } }

		private bool soundMuted = false;
		/// <summary>
		/// Holds only idle clones; a clone leaves it while playing and returns when its clip
		/// finishes.
		/// </summary>
		Queue<AudioMixerSound> soundBuffer;
		/// <summary>
		/// Holds every clone, busy or idle, so pause and mute reach sounds that are currently
		/// playing.
		/// </summary>
		AudioMixerSound[] mixerSounds;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                soundBuffer = new Queue<AudioMixerSound> (SoundBufferSize);
                mixerSounds = new AudioMixerSound [SoundBufferSize];
                for (int i=0; i < SoundBufferSize; i++)
                {
                    AudioMixerSound ms = GameObject.Instantiate(mixerSound, transform);
                    soundBuffer.Enqueue (ms);
                    mixerSounds [i] = ms;
                }

                // The surviving instance and its pooled clones persist across scene loads.
                DontDestroyOnLoad(gameObject);
            }
            else
                DestroyImmediate(gameObject);
        }

        void Start ()
		{
			// Restores the values saved by SetMusicVolume and SetSoundVolume, falling back to the
			// inspector defaults on first run.
			_SetMusicVolume (PlayerPrefs.GetFloat ("MusicVolume", BaseMusicVolume));
			_SetSoundVolume (PlayerPrefs.GetFloat ("SoundVolume", BaseSoundVolume));
		}

		//music
		void _SetMusicVolume (float volume)
		{
			// Converts linear volume to decibels. The clamp keeps Log10 away from 0: 1 gives 0 dB,
			// 0.5 gives about -6.02 dB, and 0 is clamped to 0.001, giving -60 dB.
			audioMixer.SetFloat("MusicVol", Mathf.Log10(Mathf.Clamp(volume, 0.001f, 1f)) * 20f);
		}

		float _GetMusicVolume ()
		{
			float volume = 0f;
			if (audioMixer.GetFloat ("MusicVol", out volume))
			{
				// Inverse of the setter: -6.02 dB gives 10^-0.301, about 0.5. A volume set to 0
				// reads back as 0.001, not 0.
				return Mathf.Pow(10, volume / 20);
			}
			// Reached when the mixer has no exposed "MusicVol" parameter.
			return 0f;
		}
		
		void _SetSoundVolume (float volume)
		{
			audioMixer.SetFloat("SoundVol", Mathf.Log10(Mathf.Clamp(volume, 0.001f, 1f)) * 20f);
		}

		float _GetSoundVolume ()
		{
			float volume = 0f;
			if (audioMixer.GetFloat ("SoundVol", out volume))
			{
				return Mathf.Pow(10, volume / 20);
			}
			return 0f;
		}

		void _PlayMusic (bool loop)
		{
			musicSource.loop = loop;
			musicSource.Play ();
		}

		void _StopMusic ()
		{
			musicSource.Stop ();
		}

		void _PauseMusic ()
		{
			musicSource.Pause ();
		}

		void _UnpauseMusic()
		{
			musicSource.UnPause ();
		}

		bool _IsMusicPlaying()
		{
			return musicSource.isPlaying;
		}

		void _MuteMusic()
		{
			if (IsReady)
				musicSource.mute = true;
		}

		void _UnMuteMusic()
		{
			if (IsReady)
				musicSource.mute = false;
		}

		//sound
		void _PlaySound (AudioClip audioClip, float volume)
		{
			// While muted, the request is dropped before a clone is taken, so muting never drains
			// the pool.
			if (soundMuted == false)
			{
				AudioMixerSound ams = _GetMixerSound();
				// A null here means all clones are busy, and the sound is silently skipped.
				if (ams != null)
					ams.Play(audioClip, volume);
			}
		}
		
		void _PlayPitchSound (AudioClip audioClip, float pitch, float volume)
		{
			if (soundMuted == false)
			{
				AudioMixerSound ams = _GetMixerSound();
				if (ams != null)
					ams.PlayPitchSound(audioClip, pitch, volume);
			}
		}
		
		void _PlaySoundAfterDelay (AudioClip audioClip, float delay, float volume)
		{
			if (soundMuted == false)
			{
				AudioMixerSound ams = _GetMixerSound();
				if (ams != null)
					ams.PlayAfterDelay(audioClip, delay, volume);
			}
		}

		/// <summary>
		/// Runs over every clone, idle ones included; each clone's Pause also deactivates it, which
		/// stops its Update.
		/// </summary>
		void _PauseSound()
		{
			for (int i=0; i < mixerSounds.Length; i++)
				mixerSounds [i].Pause ();
		}

		void _UnPauseSound()
		{
			for (int i=0; i < mixerSounds.Length; i++)
				mixerSounds [i].UnPause ();
		}

		bool _IsMuted
		{
			get {
				return soundMuted;
			}
		}

		void _MuteSound()
		{
			// The flag blocks new sounds, and the loop below silences clones that are already
			// playing.
			soundMuted = true;
			for (int i=0; i < mixerSounds.Length; i++)
				mixerSounds [i].Mute = true;
		}
		
		void _UnMuteSound()
		{
			soundMuted = false;
			for (int i=0; i < mixerSounds.Length; i++)
				mixerSounds [i].Mute = false;
		}

		//internal
		AudioMixerSound _GetMixerSound ()
		{
			// Returns null instead of throwing when the pool is empty; callers check for it.
			if (soundBuffer.Count > 0)
				return soundBuffer.Dequeue ();
			else
				return null;
		}

		void _AddMixerSound (AudioMixerSound ams)
		{
			soundBuffer.Enqueue (ams);
		}

		//static

		public static void AddMixerSound (AudioMixerSound ams)
		{
			if (IsReady)
				Instance._AddMixerSound (ams);
		}
		
		//misc sounds
		public static void PlaySound (AudioClip audioClip, float volume=1f)
		{
			if (IsReady && audioClip != null)
				Instance._PlaySound (audioClip, volume);
		}

        /// <summary>
        /// An unknown name makes SoundList return null, which PlaySound then ignores.
        /// </summary>
        public static void PlaySound(string name, float volume = 1f)
        {
            PlaySound(SoundList.Instance[name], volume);
        }

        public static void PlayPitchSound (AudioClip audioClip, float pitch, float volume=1f)
		{
			if (IsReady && audioClip != null)
				Instance._PlayPitchSound (audioClip, pitch, volume);
		}

        public static void PlayPitchSound(string name, float pitch, float volume = 1f)
        {
            PlayPitchSound(SoundList.Instance[name], pitch, volume);
        }

        /// <summary>
        /// An index outside the list also yields null and is ignored the same way.
        /// </summary>
        public static void PlaySound (int index, float volume=1f)
		{
			PlaySound (SoundList.Instance[index], volume);
		}

		public static void PlaySoundAfterDelay (AudioClip audioClip, float delay, float volume=1f)
		{
			if (IsReady && audioClip != null)
				Instance._PlaySoundAfterDelay (audioClip, delay, volume);
		}

        public static void PlaySoundAfterDelay(string name, float delay, float volume = 1f)
        {
            PlaySoundAfterDelay(SoundList.Instance[name], delay, volume);
        }

        public static void PlaySoundAfterDelay (int index, float delay, float volume=1f)
		{
			PlaySoundAfterDelay (SoundList.Instance[index], delay, volume);
		}

		public static void PauseMusic()
		{
			if (IsReady)
				Instance._PauseMusic ();
		}

		public static void UnPauseMusic()
		{
			if (IsReady)
				Instance._UnpauseMusic ();
		}

		public static void MuteMusic()
		{
			if (IsReady)
				Instance._MuteMusic();
		}

		public static void UnMuteMusic()
		{
			if (IsReady)
				Instance._UnMuteMusic();
		}
		public static void PauseSound()
		{
			if (IsReady)
				Instance._PauseSound ();
		}
		
		public static void UnPauseSound()
		{
			if (IsReady)
				Instance._UnPauseSound ();
		}

		public static void MuteSound()
		{
			if (IsReady)
				Instance._MuteSound();
		}
		
		public static void UnMuteSound()
		{
			if (IsReady)
				Instance._UnMuteSound();
		}

		public static void Mute()
		{
			MuteMusic ();
			MuteSound ();
		}
		
		public static void UnMute()
		{
			UnMuteMusic ();
			UnMuteSound ();
		}

		/// <summary>
		/// Reports only the sound-effect mute flag; music mute lives on musicSource and is not
		/// reflected here.
		/// </summary>
		public static bool IsMuted
		{
			get {
				if (Instance != null)
					return Instance._IsMuted;
				else
					return false;
			}
		}

		public static void Pause()
		{
			PauseMusic ();
			PauseSound ();
		}
		
		public static void UnPause()
		{
			UnPauseMusic ();
			UnPauseSound ();
		}
		
        //update UI when using these
        public static void SetMusicVolume(float volume)
		{
			// Saved even when no instance exists yet, so Start applies it later.
			PlayerPrefs.SetFloat("MusicVolume", volume);
			if (IsReady)
				Instance._SetMusicVolume (volume);
		}

		public static float GetMusicVolume()
		{
			if (IsReady)
				return Instance._GetMusicVolume ();
			return 0f;
		}

		public static void SetSoundVolume(float volume)
		{
			// Uses the same PlayerPrefs key that SoundManager reads for AudioListener.volume.
			PlayerPrefs.SetFloat("SoundVolume", volume);
			if (IsReady)
				Instance._SetSoundVolume (volume);
		}

		public static float GetSoundVolume()
		{
			if (IsReady)
				return Instance._GetSoundVolume ();
			return 0f;
		}

		/// <summary>
		/// Plays whatever clip is assigned to musicSource; loop defaults to true.
		/// </summary>
		public static void PlayMusic(bool loop=true)
		{
			if (IsReady)
				Instance._PlayMusic(loop);
		}

		public static void StopMusic()
		{
			if (IsReady)
				Instance._StopMusic();
		}
	}
}
