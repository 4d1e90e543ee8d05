/*
 * Holds the configuration for a jeep enemy, with defaults set in the constructor that XML data can
 * partly replace. InitComponents builds a spawned jeep by adding its instance, behaviour and model
 * components. It copies prefabs from the EnemiesManager and splash and sound settings from this
 * data, then attaches a looping vehicle AudioSource. Model, MoveType and DeathEvent tell shared
 * enemy code which model data to use, that the jeep moves on wheels, and which game event its
 * death raises.
 */
using UnityEngine;
using System.Xml;

public class EnemyTypeDataJeep : EnemyTypeData
{
    public EnemyModelDataJeep m_model;
    public float m_shooterHealth;
    public float m_driverHealth;
    public float m_shooterIdleTime;
    public float m_shooterShootingTime;
    public float m_shotDamage;
    public int m_burstShotsCount;
    public int m_bulletsPerSecond;
    public float m_jeepDrivingTime;
    public float m_jeepDeathTime1;
    public float m_jeepDeathTime2;
    public float m_muzzleSplashScale;
    public float m_muzzleSplashTime;
    public AudioClip m_soundMiss;
    
    /// <summary>
    /// With these defaults a full burst of 70 shots at 10 per second takes 7 seconds.
    /// </summary>
    public EnemyTypeDataJeep()
    {
        m_health = 100;
        m_shooterHealth = 10;
        m_driverHealth = 10;
        m_shooterIdleTime = 5;
        m_shooterShootingTime = 4;
        m_shotDamage = 5;
        m_bulletsPerSecond = 10;
        m_burstShotsCount = 70;
        m_jeepDrivingTime = 50;
        m_jeepDeathTime1 = 5;
        m_jeepDeathTime2 = 4;
        m_muzzleSplashScale = 2.5f;
        m_muzzleSplashTime = 0.04f;
    }
    
    public override EnemyModelData Model()
    {
        return m_model;
    }
    
    public override EnemyTypeData.eMoveType MoveType()
    {
        return EnemyTypeData.eMoveType.OnWheel;
    }

    public override GameplayManager.GameEvent DeathEvent()
    {
        return GameplayManager.GameEvent.VehicleKilled;
    }

    public float ShooterHealth { get { return m_shooterHealth; } }
    public float DriverHealth { get { return m_driverHealth; } }
    public float ShooterIdleTime { get { return m_shooterIdleTime; } }
    public float ShooterShootingTime { get { return m_shooterShootingTime; } }
    public float ShotDamage { get { return m_shotDamage; } }
    public int BurstShotsCount { get { return m_burstShotsCount; } }
    public int BulletsPerSecond { get { return m_bulletsPerSecond; } }
    public float JeepDrivingTime { get { return m_jeepDrivingTime; } }
    public float JeepDeathTime1 { get { return m_jeepDeathTime1; } }
    public float JeepDeathTime2 { get { return m_jeepDeathTime2; } }
    public float MuzzleSplashScale { get { return m_muzzleSplashScale; } }
    public float MuzzleSplashTime { get { return m_muzzleSplashTime; } }
    public AudioClip SoundMiss { get { return m_soundMiss; } }
    
    /// <summary>
    /// The behaviour's lay-after-death time is fixed at 5 regardless of this data.
    /// </summary>
    protected override void InitComponents(GameObject enemy, EnemiesManager em)
    {
        enemy.AddComponent<EnemyInstanceJeep>();
        EnemyBehaviourJeep behaviour = enemy.AddComponent<EnemyBehaviourJeep>();
        behaviour.m_layAfterDeathTime = 5;
        EnemyModelJeep jeepModel = enemy.AddComponent<EnemyModelJeep>();
        jeepModel.m_modelData = m_model;
        jeepModel.m_jeepHitEffectObject = em.m_machineHitEffectPrefab;
        jeepModel.m_enemyHitEffectObject = em.m_humanHitEffectPrefab;
        jeepModel.m_burnJeepObject = em.m_jeepDestroyedPrefab;
        jeepModel.m_muzzleSplashScale = m_muzzleSplashScale;
        jeepModel.m_muzzleSplashTime = m_muzzleSplashTime;
        jeepModel.m_shooterShotSound = EnemiesManager.Data.ShotSound;

        // Linear rolloff gives full volume within 1 unit, fading to silence at 60. With
        // playOnAwake off, the sound plays only when other code starts it.
        AudioSource audioSource = enemy.AddComponent<AudioSource>();
        audioSource.clip = EnemiesManager.Data.VehicleSound;
        audioSource.minDistance = 1;
        audioSource.maxDistance = 60;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.playOnAwake = false;
        audioSource.bypassEffects = true;
        audioSource.loop = true;
    }
    
    /// <summary>
    /// Beyond the base attributes, only shooter and driver health and the three jeep timings are
    /// read here. Shot damage, burst size, fire rate and splash settings are not read by this
    /// method. Each field is passed by ref so a parsed attribute can replace its current value.
    /// </summary>
    protected override void AppendFromXML(XmlNode node)
    {
        base.AppendFromXML(node);
        AppendAttributeFloat(node, "shooter_health", ref m_shooterHealth);
        AppendAttributeFloat(node, "driver_health", ref m_driverHealth);
        AppendAttributeFloat(node, "jeep_driving_time", ref m_jeepDrivingTime);
        AppendAttributeFloat(node, "jeep_death_time1", ref m_jeepDeathTime1);
        AppendAttributeFloat(node, "jeep_death_time2", ref m_jeepDeathTime2);
    }
}
