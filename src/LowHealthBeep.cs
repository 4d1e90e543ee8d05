/*
 * Adds a looping AudioSource for the player's low-health clip in Start. StartBeep and StopBeep
 * play and stop it, so they depend on Start having run.
 */
using UnityEngine;

public class LowHealthBeep : MonoBehaviour
{
	private AudioSource m_audio;

	void Start ()
	{
		m_audio			= gameObject.AddComponent<AudioSource>();
		m_audio.bypassEffects = true;
		m_audio.playOnAwake = false;
		m_audio.loop = true;
		m_audio.clip = PlayerBehaviour.Data.LowHealthBeep;
	}
	
	public void StartBeep()
	{
		m_audio.Play();
	}

	public void StopBeep()
	{
		m_audio.Stop();
	}
}
