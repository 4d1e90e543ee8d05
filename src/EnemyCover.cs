using UnityEngine;

/// <summary>
/// Marks a scene object as cover for enemies. When the object blows up (Explosive sends OnExplode
/// to it) the cover is marked Exploded and every active enemy gets OnCoverDestroyed, so those
/// sitting behind it can change position.
/// </summary>
public class EnemyCover : MonoBehaviour
{
	private bool m_exploded;

	public bool Exploded
	{
		get { return m_exploded; }
	}

	void OnExplode(GameObject obj)
	{
		m_exploded = true;
		if (EnemiesManager.Instance == null)
			return;
		foreach (EnemyInstance enemy in EnemiesManager.Instance.ActiveEnemies.ToArray())
		{
			enemy.SendMessage("OnCoverDestroyed", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
