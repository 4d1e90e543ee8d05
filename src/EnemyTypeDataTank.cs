/*
 * Holds the configuration for a tank enemy, with constructor defaults and XML overrides.
 * InitComponents adds the tank's instance, behaviour and model components and wires in the shared
 * hit-effect and destroyed-tank prefabs. Unlike the jeep setup, it adds no AudioSource.
 */
using UnityEngine;
using System.Xml;

public class EnemyTypeDataTank : EnemyTypeData
{
    public EnemyModelDataTank m_model;
    public float m_timeBetweenShots;
    public float m_shotDamage;
    public float m_rocketFlyTime;
    public float m_gunShootingTime;
    public float m_idleTime;
    public float m_reloadingTime;
    public float m_gunRotationTime;
    public float m_muzzleSplashScale;
    public int m_shotsCount;
    
    public EnemyTypeDataTank()
    {
        m_health = 100;
        m_timeBetweenShots = 0.1f;
        m_shotDamage = 10;
        m_rocketFlyTime = 2;
        m_gunShootingTime = 5;
        m_idleTime = 2;
        m_reloadingTime = 0.5f;
        m_gunRotationTime = 0.1f;
        m_muzzleSplashScale = 5;
        m_shotsCount = 3;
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
    
    /// <summary>
    /// The muzzle splash scale is handed to the model as its flash scale, and the lay-after-death
    /// time is fixed at 5.
    /// </summary>
    protected override void InitComponents(GameObject enemy, EnemiesManager em)
    {
        enemy.AddComponent<EnemyInstanceTank>();
        EnemyBehaviourTank behaviour = enemy.AddComponent<EnemyBehaviourTank>();
        behaviour.m_layAfterDeathTime = 5;
        EnemyModelTank tankModel = enemy.AddComponent<EnemyModelTank>();
        tankModel.m_modelData = m_model;
        tankModel.m_hitEffectObject = em.m_machineHitEffectPrefab;
        tankModel.m_destroyedTank = em.m_tankDestroyedPrefab;
        tankModel.m_muzzleFlashScale = m_muzzleSplashScale;
    }
    
    /// <summary>
    /// The XML keys do not match the field names: aim_duration fills m_gunShootingTime,
    /// check_duration fills m_idleTime and cover_hide_duration fills m_gunRotationTime.
    /// m_timeBetweenShots and m_muzzleSplashScale are not read here.
    /// </summary>
    protected override void AppendFromXML(XmlNode node)
    {
        base.AppendFromXML(node);
        AppendAttributeFloat(node, "rocket_fly_time", ref m_rocketFlyTime);
        AppendAttributeFloat(node, "aim_duration", ref m_gunShootingTime);
        AppendAttributeFloat(node, "check_duration", ref m_idleTime);
        AppendAttributeFloat(node, "shot_damage", ref m_shotDamage);
        AppendAttributeFloat(node, "reload_duration", ref m_reloadingTime);
        AppendAttributeFloat(node, "cover_hide_duration", ref m_gunRotationTime);
        AppendAttributeInt(node, "shots_count", ref m_shotsCount);
    }
}
