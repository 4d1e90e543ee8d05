using UnityEngine;

/// <summary>
/// Debug frame-rate counter (the debug menu switches it on and off): frames per real second,
/// refreshed every half second and shown as a label.
/// </summary>
public class FPSCounterBehaviour : MonoBehaviour
{
	const float INTERVAL = 0.5f;

	int m_frames;
	float m_time;
	float m_fps;

	void Update()
	{
		m_frames++;
		m_time += Realtime.deltaTime;
		if (m_time >= INTERVAL)
		{
			m_fps = m_frames / m_time;
			m_frames = 0;
			m_time = 0f;
		}
	}

	void OnGUI()
	{
		GUILayout.Label("FPS: " + m_fps.ToString("0"));
	}
}
