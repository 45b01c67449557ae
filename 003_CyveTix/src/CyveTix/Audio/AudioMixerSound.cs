/*
 * Drives one pooled sound-effect player for AudioManager. A play call activates the object and
 * starts the clip, or arms a countdown for a delayed play. Update then polls the AudioSource, and
 * once it stops, returns this object to AudioManager's queue and deactivates it. Because Update
 * runs only while the GameObject is active, the Active flag also switches that polling on and off.
 */
using UnityEngine;
using CyveTix.Audio;

namespace CyveTix.Audio
{
	[RequireComponent (typeof(AudioSource))]
	public class AudioMixerSound : MonoBehaviour
	{
		private AudioSource soundSource;
		
		private AudioClip audioClip;
		private float delay;
		/// <summary>
		/// True from the start of playback until the finish has been detected in Update.
		/// </summary>
		private bool running = false;
		/// <summary>
		/// True while a delayed clip is counting down and has not yet started.
		/// </summary>
		private bool waiting = false;

		public bool Active { 
			get { return gameObject.activeSelf;}
			set { gameObject.SetActive(value);}
		}
		
		private void Awake()
		{
			soundSource = GetComponent<AudioSource>();
			// Starts inactive so idle clones in the pool do not run Update.
			Active = false;
		}

		public void Play(AudioClip audioClip, float volume)
		{
			Active = true;
			this.audioClip = audioClip;
			running = true;
			// Resets pitch because the same source is reused and an earlier PlayPitchSound may
			// have changed it.
			soundSource.pitch = 1f;
			soundSource.volume = volume;
			soundSource.PlayOneShot(audioClip);
		}

		public void PlayAfterDelay(AudioClip audioClip, float delay, float volume)
		{
			Active = true;
			this.audioClip = audioClip;
			// Does not set running; Update sets it once the countdown ends and playback starts.
			this.delay = delay;
			waiting = true;
			soundSource.pitch = 1f;
			soundSource.volume = volume;
		}

		public void PlayPitchSound(AudioClip audioClip, float pitch, float volume)
		{
			Active = true;
			this.audioClip = audioClip;
			running = true;
			soundSource.pitch = pitch;
			soundSource.volume = volume;
			soundSource.PlayOneShot(audioClip);
		}
		
		public bool Mute {
			get { return soundSource.mute;}
			set { soundSource.mute = value;}
		}
		
		public void Pause()
		{
			soundSource.Pause ();
			// Deactivating stops Update, since a paused source reports isPlaying false and would
			// otherwise be returned to the pool mid-clip.
			Active = false;
		}

		public void UnPause()
		{
			soundSource.UnPause ();
			Active = true;
		}

		public bool IsPlaying
		{
			get {return soundSource.isPlaying;}
		}

		private void Update()
		{
			if (running)
			{
				// A stopped source means the clip ended, so the clone clears its clip, requeues
				// itself and goes idle.
				if (soundSource.isPlaying == false)
				{
					running = false;
					audioClip = null;
					AudioManager.AddMixerSound(this);
					Active = false;
				}
			}
			if (waiting)
            {
                // For example, a delay of 0.5 at 60 frames per second elapses after about 30
                // frames; the running check then takes over on later frames.
                delay -= Time.deltaTime;
				if (delay <= 0f)
				{
					delay = 0f;
					waiting = false;
					running = true;
					soundSource.PlayOneShot(audioClip);
				}
			}
		}
	}
}
