/*
 * Raises a Light's range from 0 up to m_maxRange and back down over m_time seconds, then disables
 * itself. The last range set stays on the light.
 */
using UnityEngine;

public class LightAutoScale : MonoBehaviour {
    public float m_maxRange = 20.0f;
    public float m_time;
    private float m_curTime;
    
    private Light m_lightObject;
    
	void Start () {
        m_lightObject = GetComponent<Light>();
	}
	
	void Update () {
        m_curTime += Time.deltaTime;
        if (m_curTime >= m_time) {
            this.enabled = false;
            return;
        }
        // Triangle wave: with m_time 2 and a range of 20, a time of 0.5 gives 10, 1 gives the peak
        // of 20, and 1.5 gives 10 again.
        float mid = m_curTime > m_time/2 ? (m_time - m_curTime) : m_curTime;
        m_lightObject.range = m_maxRange *mid *2f/ m_time;
	}
}
