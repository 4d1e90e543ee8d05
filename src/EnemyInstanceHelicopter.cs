/*
 * Makes a helicopter follow an animated path. Set must run before OnSpawn, which caches the
 * behaviour, starts the path animation and applies the first pose; each Update then copies the
 * path's animated position and rotation. On death or fly-away, the enemy is deactivated and the
 * path plays the matching animation.
 */
using UnityEngine;

public class EnemyInstanceHelicopter : EnemyInstance
{
    private EnemyTypeDataHelicopter m_enemyType;
    private AnimatedPath m_animatedPath;
    private EnemyBehaviourHelicopter m_behaviour;

    protected override void SetEnemyType(EnemyTypeData enemyType)
    {
        // The as-cast gives null if the type or path is not the helicopter kind.
        m_enemyType = enemyType as EnemyTypeDataHelicopter;
    }

    public override EnemyTypeData GetEnemyType()
    {
        return m_enemyType;
    }

    protected override void SetPath(BasePath path)
    {
        m_animatedPath = path as AnimatedPath;
    }

    public override bool Firing()
    {
        return false;
    }

    public override bool IsDead()
    {
        // Reads the behaviour cached by OnSpawn, so it needs OnSpawn to have run.
        return m_behaviour.Dead;
    }

    public override bool TryToPlace()
    {
        return true;
    }

    public override void OnSpawn()
    {
        m_behaviour = GetComponent<EnemyBehaviourHelicopter>();

        m_animatedPath.StartAnimation();
        // Applies the path's pose in the spawn frame itself, before the first regular Update.
        Update();
    }

    public override NavigationNode GetCurrentNavigationNode()
    {
        return null;
    }

    public void OnDead(GameObject destroyedModel)
    {
        // Deactivates the enemy first, then hands the wreck to the path's death animation along
        // with the helicopter explosion prefab.
        EnemiesManager.Instance.DeactivateEnemy(this);
        m_animatedPath.StartDeathAnimation(destroyedModel, EnemiesManager.Data.HelicopterExplosionPrefab);
    }

    public void OnFlyAway(GameObject helicopter)
    {
        EnemiesManager.Instance.DeactivateEnemy(this);
        m_animatedPath.StartFlyAwayAnimation(helicopter);
    }

    void Update()
    {
        transform.position = m_animatedPath.AnimatedTransform.position;
        transform.rotation = m_animatedPath.AnimatedTransform.rotation;
    }
}
