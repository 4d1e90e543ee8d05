/*
 * A spent shell moved by its Rigidbody. It starts inactive; each Fly places it at a given
 * transform, gives it a random velocity and spin, activates it, and deactivates it again after its
 * lifetime so the emitter can reuse it. SetParams must run before Fly, because Fly reads the
 * lifetime and speeds it stores.
 */
using UnityEngine;
using System.Collections;

public class BulletShell : MonoBehaviour 
{
    private float m_lifeTime;
    private float m_speedRand;
    private Rigidbody m_rigidbody;
    private Transform m_transform;
    private Vector3 m_speed;
    private Vector3 m_angularSpeed;

	// Use this for initialization
	void Awake()
	{
        m_rigidbody = rigidbody;
        m_transform = transform;

        m_angularSpeed.z = 0.0f;
        // Starting inactive marks the shell as free for the emitter's pool search.
        gameObject.active = false;
	}

    public void SetParams(float lifeTime, float speedVert, float speedRand)
    {
        m_lifeTime = lifeTime;
        m_speed.y = speedVert;
        m_speedRand = speedRand;
    }

    public void Fly(Transform parentTransform)
    {
        m_transform.position = parentTransform.position;
        m_transform.rotation = parentTransform.rotation;

        // Sideways speeds are random in [-m_speedRand, m_speedRand] and given in the parent's
        // local axes; TransformDirection turns them into a world velocity.
        m_speed.x = Random.Range(-m_speedRand, m_speedRand);
        m_speed.z = Random.Range(-m_speedRand, m_speedRand);
        m_rigidbody.velocity = m_transform.TransformDirection(m_speed);

        m_angularSpeed.x = Random.Range(-180.0f, 180.0f);
        m_angularSpeed.y = Random.Range(-180.0f, 180.0f);
        m_rigidbody.angularVelocity = m_angularSpeed;

        gameObject.active = true;
        StartCoroutine(DeactivateAfterTime(m_lifeTime));
    }

    IEnumerator DeactivateAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.active = false;
    }
}
