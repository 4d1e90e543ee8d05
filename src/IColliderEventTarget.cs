using UnityEngine;

/// <summary>
/// Receives the collisions that a RagdollCollider passes on.
/// </summary>
public interface IColliderEventTarget
{
	void OnCollide(GameObject gameObject, Collision collision);
}
