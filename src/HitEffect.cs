using UnityEngine;

/// <summary>
/// Sits on a hit zone and spawns m_hitEffectPrefab where a shot lands on it, turned along the
/// surface normal, and removes it after m_lifeTime. Area hits (explosions) carry no hit point and spawn nothing.
/// </summary>
public class HitEffect : MonoBehaviour
{
	public GameObject m_hitEffectPrefab;

	public float m_lifeTime = 1f;

	void onHit(HitParametersObject hitParams)
	{
		if (m_hitEffectPrefab == null || hitParams.m_isAreaHit)
			return;
		Vector3 normal = hitParams.m_hit.normal;
		Quaternion rotation = normal == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(normal);
		Object effect = Instantiate(m_hitEffectPrefab, hitParams.m_hitPoint, rotation);
		Destroy(effect, m_lifeTime);
	}
}
