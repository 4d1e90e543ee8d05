using UnityEngine;

/// <summary>
/// Lights the renderers under a transform by the level's simulated lights (SimLightsManager).
/// Init picks the renderers; shading them is the renderer's work, which the engine stand-in leaves out.
/// </summary>
public class SimLighted : MonoBehaviour
{
	Renderer[] m_renderers;

	public void Init(Transform root)
	{
		m_renderers = root.GetComponentsInChildren<Renderer>();
	}
}
