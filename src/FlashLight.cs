/*
 * Light flash: Flash turns the light on for m_flashTime seconds, and Update counts down and turns
 * it off at zero.
 */
using UnityEngine;

[RequireComponent (typeof (Light))]
public class FlashLight : MonoBehaviour {
	
	public float m_flashTime = 0.1f;
	
	private Light m_light;
	private float m_flashTimeLeft;
	
	void Awake () {
		m_light = gameObject.GetComponent<Light>(); 
		m_light.enabled = false;
		m_flashTimeLeft = 0;
	}
	
	public void Flash() {
		m_flashTimeLeft = m_flashTime;
		m_light.enabled = true;
		// Points the light back toward the main camera.
		transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward);
	}
	
	// Update is called once per frame
	void Update () {
		if (m_flashTimeLeft <= 0) {
			return;
		}
		
		m_flashTimeLeft -= Time.deltaTime;
		
		if (m_flashTimeLeft <= 0) {
			m_light.enabled = false;
		}
	}
}
