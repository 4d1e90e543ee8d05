using UnityEngine;

/// <summary>
/// Grenade or rocket body: flies on its Rigidbody and, on its first collision, spawns
/// m_explosionPrefab with its damage and crit flag, plays the explosion sound object the launcher
/// handed over, and removes itself.
/// </summary>
public class Projectile : MonoBehaviour
{
	public Explosion m_explosionPrefab;

	public float m_damage;
	public bool m_isCrit;
	public GameObject m_explosionSoundPrefab;

	private bool m_exploded;

	void OnCollisionEnter(Collision collision)
	{
		Explode();
	}

	public void Explode()
	{
		if (m_exploded)
			return;
		m_exploded = true;

		Vector3 position = transform.position;
		if (m_explosionPrefab != null)
		{
			Explosion explosion = (Explosion)Instantiate(m_explosionPrefab, position, Quaternion.identity);
			explosion.SetDamage(m_damage);
			explosion.m_isCrit = m_isCrit;
		}
		if (m_explosionSoundPrefab != null)
		{
			GameObject sound = (GameObject)Instantiate(m_explosionSoundPrefab, position, Quaternion.identity);
			AudioSource source = sound.audio;
			if (source != null && source.clip != null)
			{
				source.Play();
				Destroy(sound, source.clip.length);
			}
		}
		Destroy(gameObject);
	}
}
