/*
 * Gives each collider's object under this one a new HitEffect that uses this prefab.
 */
using UnityEngine;


public class AssignHitEffectToColliders : MonoBehaviour {
	
	public GameObject	m_hitEffectPrefab;
	
	void Awake()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach(Collider collider in colliders)
		{
			HitEffect hitEffect = collider.gameObject.GetComponent<HitEffect>();
			if (hitEffect)
			{
				// The old component is removed at once rather than at frame end, so only the new
				// HitEffect remains.
				DestroyImmediate(hitEffect);
			}
			hitEffect = collider.gameObject.AddComponent<HitEffect>();
			hitEffect.m_hitEffectPrefab = m_hitEffectPrefab;
		}
	}
}
