/*
 * Asset holding the shared prefabs, audio clips and a text ID that enemy code draws on, all filled
 * in through the inspector. Each sound-list property picks one clip at random on every read, so
 * two reads of the same property can return different clips. The missile launch text is looked up
 * again by its ID on each read rather than stored.
 */
using System;
using UnityEngine;

public class EnemiesManagerData : ScriptableObject
{
	public GameObject HelicopterRocketPrefab;
	public GameObject RocketPrefab;
	public GameObject GrenadePrefab;
	public GameObject ShadowPrefab;
	public GameObject RagdollPrefab;
	public string MissileLaunchTextID;
	public GameObject JeepExplosionPrefab;
	public GameObject HelicopterExplosionPrefab;
	public GameObject MuzzleFlashPrefab;
	public AudioClip VehicleSound;
	public AudioClip ShotSound;
	public AudioClip TankMoveSound;
	public AudioClip TankShotSound;
	public AudioClip TankGunMoveSound;

	public AudioClip[] m_bulletDieSounds;

	public AudioClip[] m_headshotDieSounds;

	public AudioClip[] m_explodeDieSounds;

	public AudioClip[] m_dropSounds;

	public AudioClip[] m_waveStartSounds;

	public AudioClip PowerupSoundOn;
	public AudioClip PowerupSoundOff;

	public string MissileLaunchText
	{
		get
		{
			return TextManager.getString(this.MissileLaunchTextID);
		}
	}

	public AudioClip BulletDieSound
	{
		get
		{
			// Unity's integer Random.Range excludes its upper bound, so with three clips the index
			// is 0, 1 or 2. Every list used here needs at least one clip, because indexing an
			// empty array throws.
			return this.m_bulletDieSounds[UnityEngine.Random.Range(0, this.m_bulletDieSounds.Length)];
		}
	}

	public AudioClip HeadshotDieSound
	{
		get
		{
			return this.m_headshotDieSounds[UnityEngine.Random.Range(0, this.m_headshotDieSounds.Length)];
		}
	}

	public AudioClip ExplodeDieSound
	{
		get
		{
			return this.m_explodeDieSounds[UnityEngine.Random.Range(0, this.m_explodeDieSounds.Length)];
		}
	}

	public AudioClip DropSound
	{
		get
		{
			return this.m_dropSounds[UnityEngine.Random.Range(0, this.m_dropSounds.Length)];
		}
	}

	public AudioClip WaveStartSound
	{
		get
		{
			return this.m_waveStartSounds[UnityEngine.Random.Range(0, this.m_waveStartSounds.Length)];
		}
	}
}
