using UnityEngine;

/// <summary>
/// Destroys its object Delay seconds after it starts; the delay is read in Start, so it can be set
/// right after AddComponent.
/// </summary>
public class DelayedDestroyer : MonoBehaviour
{
	public float Delay;

	void Start()
	{
		Destroy(gameObject, Delay);
	}
}
