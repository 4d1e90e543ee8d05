using UnityEngine;

/// <summary>
/// Player camera: field of view and a local shift from its start position, both changed smoothly
/// over the time of the current change. AddFOV(delta, time) and StartCameraFOVShiftChange(time)
/// start a change from the current values; SetShift only sets the target shift, which the running
/// change reaches (or, when none runs, the next frame). LookAt keeps the camera turned to a point.
/// </summary>
public class CameraController : MonoBehaviour
{
	private static CameraController s_instance;

	public static CameraController Instance
	{
		get { return s_instance; }
	}

	private Camera m_camera;
	private Vector3 m_basePosition;

	private float m_fov;
	private float m_fovStart;
	private float m_fovTarget;

	private Vector3 m_shift;
	private Vector3 m_shiftStart;
	private Vector3 m_shiftTarget;

	private float m_changeTime;
	private float m_changeElapsed;

	private bool m_lookAtPoint;
	private Vector3 m_lookPoint;

	void Awake()
	{
		s_instance = this;
		m_camera = camera;
		m_basePosition = transform.localPosition;
		m_fov = m_fovStart = m_fovTarget = m_camera.fieldOfView;
		m_shift = m_shiftStart = m_shiftTarget = Vector3.zero;
	}

	public void AddFOV(float fovDifference)
	{
		AddFOV(fovDifference, 0f);
	}

	public void AddFOV(float fovDifference, float changeTime)
	{
		m_fovTarget += fovDifference;
		StartCameraFOVShiftChange(changeTime);
	}

	public void SetShift(Vector3 shift)
	{
		m_shiftTarget = shift;
	}

	public void StartCameraFOVShiftChange(float changeTime)
	{
		m_fovStart = m_fov;
		m_shiftStart = m_shift;
		m_changeTime = changeTime;
		m_changeElapsed = 0f;
		Apply();
	}

	public void LookAt(Vector3 point)
	{
		m_lookAtPoint = true;
		m_lookPoint = point;
	}

	void Update()
	{
		if (m_changeElapsed < m_changeTime)
		{
			m_changeElapsed += Time.deltaTime;
		}
		Apply();
	}

	void LateUpdate()
	{
		if (m_lookAtPoint)
		{
			Vector3 direction = m_lookPoint - transform.position;
			if (direction.sqrMagnitude > 0)
				transform.rotation = Quaternion.LookRotation(direction);
		}
	}

	private void Apply()
	{
		float t = m_changeTime > 0 ? Mathf.Min(1f, m_changeElapsed / m_changeTime) : 1f;
		m_fov = Mathf.Lerp(m_fovStart, m_fovTarget, t);
		m_shift = Vector3.Lerp(m_shiftStart, m_shiftTarget, t);
		m_camera.fieldOfView = m_fov;
		transform.localPosition = m_basePosition + m_shift;
	}
}
