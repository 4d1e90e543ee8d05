using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the player between the positions of the level and turns the player with the aiming drag.
/// It sits on the player's root object (the one holding the model and the camera). Start places the
/// player at the mission's start position, marks the dispenser position, and starts PlayerBehaviour.
/// Look angles are kept relative to the current position's facing; they return to it when the
/// player enters cover, runs to another position or the mission ends.
/// </summary>
public class PlayerEngineBehaviour : MonoBehaviour
{
	private static PlayerEngineBehaviour s_instance;

	public static PlayerEngineBehaviour Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Positions in order from left to right; moving left goes to a lower index.
	/// </summary>
	public List<PlayerPosition> Points = new List<PlayerPosition>();

	public float m_runSpeed = 5f;
	public string m_runLeftAnimation = "normal_run_left";
	public string m_runRightAnimation = "normal_run_right";

	/// <summary>
	/// Degrees of turn per pixel of drag, at the weapon's normal field of view.
	/// </summary>
	public float m_rotationSpeed = 0.1f;
	public float m_maxYaw = 60f;
	public float m_maxPitchUp = 30f;
	public float m_maxPitchDown = 20f;

	private int m_currentPositionID;
	private PlayerPosition m_currentPosition;
	private PlayerPosition m_targetPosition;
	private int m_targetPositionID;

	private bool m_isMoving;
	private Vector3 m_moveFrom;
	private Vector3 m_baseAnglesFrom;
	private float m_moveTime;
	private float m_moveElapsed;

	private Vector3 m_touchDelta;
	private HUD_JestureRecognizer m_jestures;

	private Vector3 m_baseAngles;
	private float m_yaw;
	private float m_pitch;

	private bool m_inCover;
	private bool m_gameEnded;
	private float m_resetTime;
	private float m_resetElapsed;
	private float m_resetFromYaw;
	private float m_resetFromPitch;

	public bool isMoving { get { return m_isMoving; } }
	public int CurrentPositionID { get { return m_currentPositionID; } }
	public PlayerPosition CurrentPosition { get { return m_currentPosition; } }
	public PlayerPosition TargetPosition { get { return m_targetPosition; } }
	public Vector3 touchDelta { get { return m_touchDelta; } }

	void Awake()
	{
		s_instance = this;
	}

	void Start()
	{
		MissionData mission = SessionData.instance.missionData;
		if (mission != null)
		{
			m_currentPositionID = Mathf.Clamp(mission.StartPosition, 0, Points.Count - 1);
			for (int i = 0; i < Points.Count; i++)
			{
				Points[i].HasDispencer = i == mission.DispencerPosition;
			}
			if (!string.IsNullOrEmpty(mission.DispencerAsset) && mission.DispencerPosition >= 0 && mission.DispencerPosition < Points.Count)
			{
				Transform place = Points[mission.DispencerPosition].transform;
				Object asset = Resources.Load(mission.DispencerAsset);
				if (asset != null)
					Instantiate(asset, place.position, place.rotation);
			}
		}
		m_targetPositionID = m_currentPositionID;
		m_currentPosition = m_targetPosition = Points[m_currentPositionID];
		transform.position = m_currentPosition.transform.position;
		m_baseAngles = m_currentPosition.transform.eulerAngles;
		ApplyRotation();
		PlayerModelBehaviour.Instance.SetModelState(m_currentPosition.m_modelState);

		PlayerBehaviour.m_Instance.OnStart();
	}

	void Update()
	{
		if (m_jestures == null)
			m_jestures = FindObjectOfType(typeof(HUD_JestureRecognizer)) as HUD_JestureRecognizer;
		m_touchDelta = m_jestures != null ? m_jestures.GetPrimaryTouchDelta() : Vector3.zero;

		// The enemy hit zone under the crosshair, on the layers the weapon's shot hits, shows its info.
		HUD_ControlsEventsHandling hud = HUD_ControlsEventsHandling.Instance;
		if (hud != null)
		{
			RaycastHit hit;
			EnemyTargetBehaviour target = null;
			if (Physics.Raycast(Camera.mainCamera.ScreenPointToRay(hud.CrosshairScreenPos()), out hit, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("Player"))))
				target = hit.collider.GetComponent<EnemyTargetBehaviour>();
			if (target != null)
			{
				hud.SetEnemyDistance(hit.distance);
				target.ShowHealth();
			}
			else
				hud.HideEnemyHealthBar();
		}

		if (m_isMoving)
		{
			UpdateMove();
			return;
		}

		if (m_resetElapsed < m_resetTime)
		{
			m_resetElapsed += Time.deltaTime;
			float t = Mathf.Min(1f, m_resetElapsed / m_resetTime);
			m_yaw = Mathf.Lerp(m_resetFromYaw, 0f, t);
			m_pitch = Mathf.Lerp(m_resetFromPitch, 0f, t);
		}
		else if (!m_inCover && !m_gameEnded)
		{
			// Zoomed weapons turn slower, in proportion to the field of view.
			float speed = m_rotationSpeed;
			WeaponBehaviour weapon = PlayerBehaviour.m_Instance.getCurrentWeapon();
			if (weapon != null && weapon.getCurrentParams.m_fov > 0)
				speed *= weapon.GetFOV() / weapon.getCurrentParams.m_fov;
			m_yaw += m_touchDelta.x * speed;
			m_pitch += m_touchDelta.y * speed;
			ClampAngles();
		}
		ApplyRotation();
	}

	/// <summary>
	/// Runs to the position with that index. Out of range indexes, the current position, a run in
	/// progress or a player state that cannot change position are ignored. With immediately set
	/// the player is put there at once, without the run.
	/// </summary>
	public void MoveToPositionID(int toMove, bool immediately)
	{
		if (toMove < 0 || toMove >= Points.Count || toMove == m_currentPositionID || m_isMoving)
			return;

		PlayerBehaviour player = PlayerBehaviour.m_Instance;
		if (!immediately && !player.CanChangePosition)
			return;

		m_targetPositionID = toMove;
		m_targetPosition = Points[toMove];
		if (immediately)
		{
			transform.position = m_targetPosition.transform.position;
			ArriveAtTarget(false);
			return;
		}

		bool runningLeft = toMove < m_currentPositionID;
		m_moveFrom = transform.position;
		m_baseAnglesFrom = m_baseAngles;
		m_resetFromYaw = m_yaw;
		m_resetFromPitch = m_pitch;
		m_moveTime = Mathf.Max(0.1f, (m_targetPosition.transform.position - m_moveFrom).magnitude / m_runSpeed);
		m_moveElapsed = 0f;
		m_isMoving = true;

		player.DoRun(m_targetPosition.transform.rotation, m_moveTime,
			runningLeft ? m_runLeftAnimation : m_runRightAnimation, runningLeft);
	}

	private void UpdateMove()
	{
		m_moveElapsed += Time.deltaTime;
		float t = Mathf.Min(1f, m_moveElapsed / m_moveTime);
		transform.position = Vector3.Lerp(m_moveFrom, m_targetPosition.transform.position, t);
		Vector3 targetAngles = m_targetPosition.transform.eulerAngles;
		m_baseAngles = new Vector3(Mathf.LerpAngle(m_baseAnglesFrom.x, targetAngles.x, t),
			Mathf.LerpAngle(m_baseAnglesFrom.y, targetAngles.y, t),
			Mathf.LerpAngle(m_baseAnglesFrom.z, targetAngles.z, t));
		m_yaw = Mathf.Lerp(m_resetFromYaw, 0f, t);
		m_pitch = Mathf.Lerp(m_resetFromPitch, 0f, t);
		ApplyRotation();

		if (t >= 1f)
		{
			m_isMoving = false;
			ArriveAtTarget(true);
		}
	}

	private void ArriveAtTarget(bool afterRun)
	{
		m_currentPositionID = m_targetPositionID;
		m_currentPosition = m_targetPosition;
		m_baseAngles = m_currentPosition.transform.eulerAngles;
		m_yaw = m_pitch = 0f;
		ApplyRotation();
		PlayerModelBehaviour.Instance.SetModelState(m_currentPosition.m_modelState);
		if (afterRun)
			PlayerBehaviour.m_Instance.DoIdleCoverAfterRun();
	}

	public bool IsRefillerLeft()
	{
		for (int i = 0; i < m_currentPositionID && i < Points.Count; i++)
		{
			if (Points[i].HasDispencer)
				return true;
		}
		return false;
	}

	public bool IsRefillerRight()
	{
		for (int i = m_currentPositionID + 1; i < Points.Count; i++)
		{
			if (Points[i].HasDispencer)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Cover is taken facing the position's direction, so the look angles go back to it over the
	/// time of the cover animation; aiming stays off until ExitCover.
	/// </summary>
	public void EnterCover(float time)
	{
		m_inCover = true;
		StartRotationReset(time);
	}

	public void ExitCover(float time)
	{
		m_inCover = false;
	}

	public void ResetPlayerRotationAtEnd(float time)
	{
		m_gameEnded = true;
		StartRotationReset(time);
	}

	/// <summary>
	/// Kicks the view by the given angles: x turns left or right, y up.
	/// </summary>
	public void rotateCamera(Vector3 angles)
	{
		m_yaw += angles.x;
		m_pitch += angles.y;
		ClampAngles();
		ApplyRotation();
	}

	private void StartRotationReset(float time)
	{
		m_resetFromYaw = m_yaw;
		m_resetFromPitch = m_pitch;
		m_resetTime = time;
		m_resetElapsed = 0f;
		if (time <= 0f)
		{
			m_yaw = m_pitch = 0f;
			ApplyRotation();
		}
	}

	private void ClampAngles()
	{
		m_yaw = Mathf.Clamp(m_yaw, -m_maxYaw, m_maxYaw);
		m_pitch = Mathf.Clamp(m_pitch, -m_maxPitchDown, m_maxPitchUp);
	}

	private void ApplyRotation()
	{
		transform.rotation = Quaternion.Euler(m_baseAngles.x, m_baseAngles.y, m_baseAngles.z) * Quaternion.Euler(-m_pitch, m_yaw, 0f);
	}
}
