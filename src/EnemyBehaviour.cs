/*
 * Abstract enemy behaviour whose Instantiate simply runs the subclass's OnInstantiate hook.
 */
using UnityEngine;

public abstract class EnemyBehaviour : MonoBehaviour
{
    protected EnemyBehaviour()
    {
    }

    public abstract void OnInstantiate();

    public void Instantiate()
    {
        OnInstantiate();
    }
}
