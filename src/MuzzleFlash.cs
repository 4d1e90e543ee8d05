using UnityEngine;

/// <summary>
/// Muzzle flash model: its renderers stay hidden and Flash shows them for m_flashTime seconds.
/// SetVisible(false) hides the flash and keeps it hidden until SetVisible(true).
/// </summary>
public class MuzzleFlash : MonoBehaviour
{
	public float m_flashTime = 0.05f;

	private Renderer[] m_renderers;
	private float m_flashTimeLeft;
	private bool m_visible = true;

	void Awake()
	{
		m_renderers = GetComponentsInChildren<Renderer>();
		Show(false);
	}

	public void Flash()
	{
		if (!m_visible)
			return;
		m_flashTimeLeft = m_flashTime;
		Show(true);
	}

	public void SetVisible(bool visible)
	{
		m_visible = visible;
		if (!visible)
		{
			m_flashTimeLeft = 0;
			Show(false);
		}
	}

	void Update()
	{
		if (m_flashTimeLeft <= 0)
			return;
		m_flashTimeLeft -= Time.deltaTime;
		if (m_flashTimeLeft <= 0)
			Show(false);
	}

	private void Show(bool show)
	{
		foreach (Renderer r in m_renderers)
			r.enabled = show;
	}
}
