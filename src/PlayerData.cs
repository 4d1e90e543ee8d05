/*
 * Asset holding the player's sound clips, set in the inspector. Six clips are also exposed through
 * read-only properties, while the last four are public fields read directly.
 */
using UnityEngine;

public class PlayerData : ScriptableObject
{
	public AudioClip m_hitSound;
	public AudioClip m_coverEnterSound;
	public AudioClip m_coverExitSound;
	public AudioClip m_changePositionSound;
	public AudioClip m_ammoRefillSound;
	public AudioClip m_lowHealthBeep;
    public AudioClip SoundWin;
    public AudioClip SoundLose;
    public AudioClip SoundCritHit;
    public AudioClip ChangeWeaponSound;
	
	public AudioClip HitSound
	{
		get { return m_hitSound; }
	}
	
	public AudioClip CoverEnterSound
	{
		get { return m_coverEnterSound; }
	}
	
	public AudioClip CoverExitSound
	{
		get { return m_coverExitSound; }
	}
	
	public AudioClip ChangePositionSound
	{
		get { return m_changePositionSound; }
	}
	
	public AudioClip AmmoRefillSound
	{
		get { return m_ammoRefillSound; }
	}
	
	public AudioClip LowHealthBeep
	{
		get { return m_lowHealthBeep; }
	}
}
