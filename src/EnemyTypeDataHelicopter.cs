/*
 * Helicopter enemy type: moves by flying and reports HelicopterKilled on death, unless its threat
 * status is Civilian or Boss, which the base class handles. InitComponents adds the instance,
 * behaviour and model components. It copies the EnemiesManager's shared hit effect, wreck prefab
 * and sounds onto the model, along with this asset's muzzle splash settings.
 */
using System.Xml;
using UnityEngine;

public class EnemyTypeDataHelicopter : EnemyTypeData
{
	public EnemyModelDataHelicopter m_model;

	public int m_burstShotsCount;

	public float m_shotDamage;

	public int m_bulletsPerSecond;

	public float m_rocketDamage;

	public float m_idleTime;

	public float m_gunShootingTime;

	public float m_rocketFlyTime;

	public float m_missileThreatTime;

	public float m_muzzleSplashScale;

	public float m_muzzleSplashTime;

	public AudioClip m_soundMiss;

	/// <summary>
	/// These are defaults for a new asset; values saved in the asset replace them when loaded.
	/// </summary>
	public EnemyTypeDataHelicopter()
	{
		this.m_health = 100f;
		this.m_burstShotsCount = 70;
		this.m_shotDamage = 10f;
		this.m_rocketDamage = 100f;
		this.m_bulletsPerSecond = 10;
		this.m_idleTime = 3f;
		this.m_gunShootingTime = 3f;
		this.m_rocketFlyTime = 2f;
		this.m_missileThreatTime = 3f;
		this.m_muzzleSplashScale = 7f;
		this.m_muzzleSplashTime = 0.04f;
	}

	public override EnemyModelData Model()
	{
		return this.m_model;
	}

	public override EnemyTypeData.eMoveType MoveType()
	{
		return EnemyTypeData.eMoveType.Flying;
	}

	public override GameplayManager.GameEvent DeathEvent()
	{
		return GameplayManager.GameEvent.HelicopterKilled;
	}

	public AudioClip SoundMiss
	{
		get
		{
			return this.m_soundMiss;
		}
	}

	protected override void InitComponents(GameObject enemy, EnemiesManager em)
	{
		enemy.AddComponent<EnemyInstanceHelicopter>();
		enemy.AddComponent<EnemyBehaviourHelicopter>();
		EnemyModelHelicopter enemyModelHelicopter = enemy.AddComponent<EnemyModelHelicopter>();
		enemyModelHelicopter.m_modelData = this.m_model;
		enemyModelHelicopter.m_hitEffectObject = em.m_helicopterHitEffectPrefab;
		enemyModelHelicopter.m_destroyedHelicopterObject = em.m_heliDestroyedPrefab;
		enemyModelHelicopter.m_helicopterFlySound = em.m_helicopterSound;
		enemyModelHelicopter.m_helicopterShotSound = em.m_helicopterShotSound;
		enemyModelHelicopter.m_muzzleSplashScale = this.m_muzzleSplashScale;
		enemyModelHelicopter.m_muzzleSplashTime = this.m_muzzleSplashTime;
	}

	/// <summary>
	/// Base attributes are read first, then XML may change shot counts and timings.
	/// "check_duration" sets m_idleTime and "aim_duration" sets m_missileThreatTime. Shot damage,
	/// rocket damage and the muzzle splash settings have no attribute here, so only the asset sets
	/// them.
	/// </summary>
	protected override void AppendFromXML(XmlNode node)
	{
		base.AppendFromXML(node);
		// Both counts are parsed as floats and rounded, so "69.6" gives 70.
		EnemyTypeData.AppendAttributeInt(node, "shots_count", ref this.m_burstShotsCount);
		EnemyTypeData.AppendAttributeInt(node, "bullets_per_second", ref this.m_bulletsPerSecond);
		EnemyTypeData.AppendAttributeFloat(node, "check_duration", ref this.m_idleTime);
		EnemyTypeData.AppendAttributeFloat(node, "rocket_fly_time", ref this.m_rocketFlyTime);
		EnemyTypeData.AppendAttributeFloat(node, "aim_duration", ref this.m_missileThreatTime);
		EnemyTypeData.AppendAttributeFloat(node, "gun_shooting_time", ref this.m_gunShootingTime);
	}
}
