/*
 * Base for a spawned enemy: Set hands it its type and then its path, and subclasses report the
 * type, placement, spawn handling, navigation node, firing and death status.
 */
using UnityEngine;

public abstract class EnemyInstance : MonoBehaviour
{
    protected abstract void SetEnemyType(EnemyTypeData enemyType);
    protected abstract void SetPath(BasePath path);

    public void Set(EnemyTypeData enemyType, BasePath path)
    {
        SetEnemyType(enemyType);
        SetPath(path);
    }

    public abstract EnemyTypeData GetEnemyType();

    public abstract bool TryToPlace();
    public abstract void OnSpawn();
    public abstract NavigationNode GetCurrentNavigationNode();

    public abstract bool Firing();

    public abstract bool IsDead();
}
