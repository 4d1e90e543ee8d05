/*
 * Plays the configured music tracks, each on its own looping AudioSource that ignores the listener
 * volume, and fades their volumes over time. Each Clip either jumps to a volume at once or stores
 * a source and target volume that its Update interpolates each frame. A clip is stopped whenever
 * it lands on zero volume. Start fades track 0 in from silence, and Enable switches every track on
 * or off instantly.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
	public	AudioClip[]	m_sources;

	class Clip
	{
		private AudioSource m_audio;
		private float		m_changeTime;
		private float		m_timer;
		private float		m_sourceVolume;
		private float		m_targetVolume;
		private bool		m_changing;

		public Clip( AudioSource audio, AudioClip clip)
		{
			m_audio = audio;
			m_audio.clip = clip;
			m_audio.playOnAwake = false;
			m_audio.panLevel = 0.0f;
			m_audio.rolloffMode = AudioRolloffMode.Linear;
			m_audio.loop = true;
			m_audio.volume = 0.0f;
			m_audio.Stop();

			m_changing = false;
		}

		/// <summary>
		/// Returns early when the volume is already at the target. A change time of zero applies
		/// the volume immediately, and otherwise a fade starts from the current volume and playback
		/// starts at once so the fade can be heard.
		/// </summary>
		public void SetVolume( float volume, float changeTime)
		{
			if ( Mathf.Approximately( m_audio.volume, volume))
				return;

			if ( Mathf.Approximately( changeTime, 0.0f))
			{
				m_audio.volume = volume;
				if ( Mathf.Approximately( volume, 0.0f))
				{
					m_audio.Stop();
				}
				else
				{
					if ( !m_audio.isPlaying)
						m_audio.Play();
				}
				m_changing = false;
				return;
			}

			m_sourceVolume = m_audio.volume;
			m_targetVolume = volume;
			m_changeTime = changeTime;
			m_timer = 0.0f;

			m_changing = true;

			if ( !m_audio.isPlaying)
				m_audio.Play();
		}

		public void Update( float dt)
		{
			if ( m_changing == false)
				return;

			m_timer += dt;
			if ( m_timer >= m_changeTime)
			{
				m_audio.volume = m_targetVolume;
				if ( Mathf.Approximately( m_targetVolume, 0.0f))
				{
					m_audio.Stop();
				}
				m_changing = false;
			}
			else
			{
				// Linear fade. For example, going from 0 to 0.5 over 4 s gives 0.125 after 1 s.
				m_audio.volume = Mathf.Lerp( m_sourceVolume, m_targetVolume, m_timer / m_changeTime);
			}
		}
	};

	Clip[] m_clips;

	static MusicController s_instance;
	public static MusicController Instance
	{
		get
		{
			return s_instance;
		}
	}

	private float m_startVolume = 0.5f;

	void Awake()
	{
		s_instance = this;

		m_clips = new Clip[ m_sources.Length];

		for ( int i = 0; i < m_sources.Length; i++)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.ignoreListenerVolume = true;

			Clip clip = new Clip( source, m_sources[ i]); 
			m_clips[ i] = clip;
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach( Clip clip in m_clips)
		{
			clip.Update( dt);
		}
	}

	public void SetMusic( int clipID, float volume, float changeTime)
	{
		// clipID indexes m_sources directly. After the change, the saved music setting is passed
		// to AudioManager again.
		m_clips[ clipID].SetVolume( volume, changeTime);

		AudioManager.Instance.SetMusic(SaveManager.instance.settingsMusic);
	}

	public void SetVolume( float volume, float changeTime)
	{
		foreach( Clip clip in m_clips)
		{
			clip.SetVolume( volume, changeTime);
		}
	}

	void Start()
	{
		if ( m_clips.Length > 0)
		{
			// Fades the first track from 0 to 0.5 over 4 s, and does so only when at least one
			// clip is configured.
			SetMusic( 0, m_startVolume, 4.0f);
		}
	}

	public void Enable( bool enable)
	{
		SetVolume( enable ? m_startVolume : 0.0f, 0.0f);
	}
}
