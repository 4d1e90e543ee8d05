using UnityEngine;
 
/// <summary>
/// Simple shake effect for camera.
/// </summary>
public class CameraShaker : MonoBehaviour
{
	public float Amplitude = 2;
	public float Duration = 0.5f;
	public float Frequency = 10;
		
    private Transform m_transform;
		
    private Vector3 m_pos;
    private Quaternion m_rot;

    private float m_shakeTime;
    private float m_shakeTimeLeft;
    private float m_shakeAmplitude;
    private float m_shakeFrequency;
 
	public CameraShaker() {}
 
	public void Explosion()
	{
		this.Shake(Amplitude, Duration, Frequency);
	}
 
    void Start()
    {
		m_transform = transform;
    }
 
    void Update()
    {
		UpdateShake();
    }
 
    /// <summary>
    /// A new call restarts the timer and replaces any shake in progress.
    /// </summary>
    public void Shake(float amplitude, float shakeTime, float frequency)
    {
        // The pose before the shake is kept only when idle, as a shake in progress has moved it.
        if (m_shakeTimeLeft == 0)
        {
            m_pos = transform.localPosition;
            m_rot = transform.localRotation;
        }
        m_shakeAmplitude = amplitude;
        m_shakeTime      = shakeTime;
        m_shakeTimeLeft  = shakeTime;
        m_shakeFrequency = frequency;
    }
 
    void UpdateShake()
    {
        // An exact zero means idle; expiry clamps to 0 so this check holds.
        if (m_shakeTimeLeft == 0)
            return;
 
        m_shakeTimeLeft -= Time.deltaTime;
 
        if (m_shakeTimeLeft <= 0)
        {
            m_shakeTimeLeft = 0;
            // Puts back the pose from before the shake.
            m_transform.localPosition = m_pos;
			m_transform.localRotation = m_rot;
            return;
        }
 
        // get 0..PI value representing our current place in the shake
        var percent = Mathf.PI * m_shakeTimeLeft / m_shakeTime;
 
        // dampen the amplitude according to how long it's been shaking
        var damper = m_shakeAmplitude * Mathf.Sin(percent);
 
        // set our rotation
        var phase = m_shakeFrequency * 2 * Mathf.PI * Time.time;
        m_transform.localRotation = Quaternion.Euler(damper * Mathf.Sin(phase), 0, 0);
    }
}
