using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound and music switches and one-shot sounds. Sound effects follow the listener volume
/// (silent when sound is off, scaled by SetVolumeAllSound); music sources ignore the listener
/// volume and are switched through MusicController. The switches are stored in the save.
/// </summary>
public class AudioManager : MonoBehaviour
{
	static AudioManager m_Instance;

	bool m_sound = true;
	bool m_music = true;
	float m_volume = 1f;
	List<AudioSource> m_sources = new List<AudioSource>();

	public static AudioManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject go = new GameObject("AudioManager");
				DontDestroyOnLoad(go);
				m_Instance = go.AddComponent<AudioManager>();
			}
			return m_Instance;
		}
	}

	public bool sound
	{
		get { return m_sound; }
		set
		{
			SaveManager.instance.settingsSound = value;
			SetSound(value);
		}
	}

	public bool music
	{
		get { return m_music; }
		set
		{
			SaveManager.instance.settingsMusic = value;
			SetMusic(value);
		}
	}

	public void SetSound(bool settingsSound)
	{
		m_sound = settingsSound;
		ApplyVolume();
	}

	/// <summary>
	/// Turning music on again brings the music back at once; while it stays on, a fade that
	/// MusicController started is left alone.
	/// </summary>
	public void SetMusic(bool settingsMusic)
	{
		bool wasOn = m_music;
		m_music = settingsMusic;
		if (MusicController.Instance != null && (!settingsMusic || !wasOn))
		{
			MusicController.Instance.Enable(settingsMusic);
		}
	}

	public void SetVolumeAllSound(float volume)
	{
		m_volume = volume;
		ApplyVolume();
	}

	void ApplyVolume()
	{
		AudioListener.volume = m_sound ? m_volume : 0f;
	}

	/// <summary>
	/// Plays the clip once on a free source of the manager.
	/// </summary>
	public static void Play(AudioClip clip)
	{
		if (clip == null)
			return;
		AudioManager manager = Instance;
		AudioSource source = manager.m_sources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = manager.gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			manager.m_sources.Add(source);
		}
		source.clip = clip;
		source.Play();
	}
}
