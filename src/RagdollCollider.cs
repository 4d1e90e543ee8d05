/*
 * Forwards every collision on this object to the registered target, naming this object as its
 * source.
 */
using UnityEngine;

public class RagdollCollider : MonoBehaviour
{
	private IColliderEventTarget m_target;

	public void SetEventTarget(IColliderEventTarget target)
	{
		m_target = target;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (m_target != null)
			m_target.OnCollide(gameObject, collision);
	}
}
