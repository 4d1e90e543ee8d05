using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the enemy covers (objects with EnemyCover) of the level around a point; navigation nodes
/// ask it for the covers within EnemiesManager.CoverCollectionRange.
/// </summary>
public class EnemiesCoversController : MonoBehaviour
{
	private static EnemiesCoversController s_instance;

	public static EnemiesCoversController Instance
	{
		get { return s_instance; }
	}

	void Awake()
	{
		s_instance = this;
	}

	public List<GameObject> GetCoversNearPoint(Vector3 position, float range)
	{
		List<GameObject> covers = new List<GameObject>();
		float sqrRange = range * range;
		foreach (Object o in FindObjectsOfType(typeof(EnemyCover)))
		{
			EnemyCover cover = (EnemyCover)o;
			if ((cover.transform.position - position).sqrMagnitude <= sqrRange)
			{
				covers.Add(cover.gameObject);
			}
		}
		return covers;
	}
}
