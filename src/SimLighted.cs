using UnityEngine;

/// <summary>
/// Lights the renderers under a transform by the level's simulated lights (SimLightsManager).
/// </summary>
public class SimLighted : MonoBehaviour
{
	public void Init(Transform root)
	{
		throw new System.NotImplementedException("[mission]");
	}
}
