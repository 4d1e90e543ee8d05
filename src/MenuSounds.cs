using UnityEngine;

/// <summary>
/// Sounds the Flash menu asks for by name ("Sound.ButtonPress" loads Resources/MenuSounds/ButtonPress)
/// and the mission voiceovers (Resources/Voiceover/NAME), one voiceover at a time.
/// </summary>
public static class MenuSounds
{
	const string SOUND_PREFIX = "Sound.";

	static AudioSource s_voiceover;

	public static void Play(string args)
	{
		string name = args.StartsWith(SOUND_PREFIX) ? args.Substring(SOUND_PREFIX.Length) : args;
		AudioManager.Play(Resources.Load("MenuSounds/" + name) as AudioClip);
	}

	public static void PlayVoiceover(string voiceover)
	{
		AudioClip clip = Resources.Load("Voiceover/" + voiceover) as AudioClip;
		if (clip == null)
			return;
		if (s_voiceover == null)
		{
			GameObject go = new GameObject("MenuVoiceover");
			Object.DontDestroyOnLoad(go);
			s_voiceover = go.AddComponent<AudioSource>();
			s_voiceover.playOnAwake = false;
		}
		s_voiceover.Stop();
		s_voiceover.clip = clip;
		s_voiceover.Play();
	}

	public static void StopVoiceover()
	{
		if (s_voiceover != null)
			s_voiceover.Stop();
	}
}
