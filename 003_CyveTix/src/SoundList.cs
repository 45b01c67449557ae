/*
 * Stores named audio clips in a ScriptableObject asset loaded lazily from Resources as
 * "SoundList". Lookups by index or by name return null when nothing matches. If the asset cannot
 * be found, an empty in-memory list is used, so lookups return null rather than throw.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "Sound List", fileName = "SoundList")]
public class SoundList : ScriptableObject
{
	static SoundList instance = null;

	public static SoundList Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load<SoundList>("SoundList");
				if (instance == null)
				{
					// Fallback empty instance, cached like a loaded one, so the load is not
					// retried later.
					instance = CreateInstance<SoundList>();
				}
			}
			return instance;
		}
	}

	[System.Serializable]
	public class SoundEntry
	{
		public AudioClip audioClip;
		public string name = "";
	}

	[SerializeField]
	public List<SoundEntry> sounds = new List<SoundEntry>();

	public AudioClip this[int index]
	{
		get
		{
			if (index >= 0 && index < sounds.Count)
				return sounds[index].audioClip;
			return null;
		}
	}

	public AudioClip this[string key]
	{
		get
		{
			// Linear, case-sensitive ordinal search; when names repeat, the first entry wins.
			for (int i = 0; i < sounds.Count; i++)
			{
				if (key == sounds[i].name)
					return sounds[i].audioClip;
			}
			return null;
		}
	}

	internal bool ContainsKey(string name)
	{
		for (int i = 0; i < sounds.Count; i++)
		{
			if (sounds[i].name == name)
				return true;
		}
		return false;
	}
}
