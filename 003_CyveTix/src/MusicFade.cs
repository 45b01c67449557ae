/*
 * Fades MusicManager's volume from its current level to a target over fadeTime seconds, then
 * destroys its own GameObject. Play or Stop sets the endpoints, and Update advances the fade each
 * frame.
 */
using UnityEngine;

public class MusicFade : MonoBehaviour
{
	private float volumeS;
	private float volumeE;
	private float delta;
	private float progress;


	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Play(float volume, float fadeTime)
	{
		volumeS = MusicManager.Instance.Volume;
		volumeE = volume;
		// Fraction of the fade covered per second; a fadeTime of 0.5 gives 2, so the fade
		// completes after 0.5 seconds.
		delta = 1f / fadeTime;
		progress = 0f;
	}

	public void Stop(float fadeTime)
	{
		volumeS = MusicManager.Instance.Volume;
		volumeE = 0f;
		delta = 1f / fadeTime;
		progress = 0f;
	}

	void Update()
	{
		progress = Mathf.Clamp( progress + Time.deltaTime * delta, 0f, 1f);
		// Passes save false so intermediate fade values do not overwrite the stored preference.
		MusicManager.SetVolume(Mathf.Lerp(volumeS, volumeE, progress), false);
		// The clamp above makes progress reach exactly 1, so this equality test does end the fade.
		if (progress == 1f)
			Destroy(gameObject);
	}
}
