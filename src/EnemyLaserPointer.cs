/*
 * Draws an aiming laser from the human enemy's weapon toward the player's head while its behaviour
 * is aiming. When the behaviour enters Aim, onEnemySetState records the state's remaining time and
 * starts SEARCH, in which the dot wanders to random points near the head. Once the time left falls
 * to m_timeToAiming, it glides onto the head (MOVE_TO_PLAYER). At m_timeToFlash it shows a flare,
 * fixes the shot at that point and hides the line (FLASH). Update counts both timers down and
 * places the dot between its start and target each frame.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
[RequireComponent(typeof(EnemyBehaviourHuman))]
public class EnemyLaserPointer : MonoBehaviour
{
	private enum State
	{
		SEARCH,
		MOVE_TO_PLAYER,
		FLASH
	}

	public Material m_lineRendererMaterial;

	private LineRenderer m_lineRenderer;

	private EnemyBehaviourHuman m_enemyBehaviour;

	public float m_startWidth = 0.1f;

	public float m_endWidth = 0.1f;

	/// <summary>
	/// Seconds before the aim state ends at which the dot stops wandering and heads for the player.
	/// </summary>
	public float m_timeToAiming = 2f;

	/// <summary>
	/// Seconds before the aim state ends at which the flash fires; also subtracted when computing
	/// the glide time.
	/// </summary>
	public float m_timeToFlash = 1f;

	public float m_flashDuration = 1f;

	/// <summary>
	/// Half-width on x of the random wander box around the head; m_maxDeltaY is the same on y.
	/// </summary>
	public float m_maxDeltaX = 2f;

	public float m_maxDeltaY = 1f;

	public float m_minMovingTime = 1f;

	public float m_maxMovingTime = 2f;

	private float m_fullTimeToTarget;

	/// <summary>
	/// Seconds left in the behaviour's current state, copied on each state change and counted down
	/// in Update.
	/// </summary>
	private float m_enemyFullStateTime;

	private Vector3 m_currentPos;

	private Vector3 m_targetPos;

	private float m_timeToTarget;

	private PlayerModelBehaviour m_playerModelBehaviour;

	private EnemyModelHuman m_model;

	private EnemyLaserPointer.State m_state;

	private Vector3 m_startLinePos = Vector3.zero;

	private void Start()
	{
		this.m_playerModelBehaviour = PlayerBehaviour.m_Instance.getPlayerModelBehaviour();
		this.m_enemyBehaviour = base.gameObject.GetComponent<EnemyBehaviourHuman>();
		this.m_model = base.GetComponent<EnemyModelHuman>();
		if (this.m_playerModelBehaviour == null)
		{
			Debug.Log("!!!!!!!!!!!!!!!!!!!!! m_playerModelBehaviour");
		}
		// Without a material no line is made and Update and the state changes do nothing.
		if (this.m_lineRendererMaterial != null)
		{
			GameObject lineObject = new GameObject("lineRendererObject");
			lineObject.transform.parent = base.gameObject.transform;
			this.m_lineRenderer = lineObject.AddComponent<LineRenderer>();
			lineObject.renderer.material = this.m_lineRendererMaterial;
			this.m_lineRenderer.SetVertexCount(2);
			this.m_lineRenderer.SetWidth(this.m_startWidth, this.m_endWidth);
			this.m_lineRenderer.SetPosition(0, Vector3.zero);
			this.m_lineRenderer.SetPosition(1, Vector3.zero);
			this.m_startLinePos = this.m_model.Weapon.position;
			this.m_currentPos = this.m_playerModelBehaviour.headCollider.transform.position;
			this.m_targetPos = this.m_currentPos;
			this.m_lineRenderer.gameObject.active = false;
		}
	}

	private void setState(EnemyLaserPointer.State state)
	{
		switch (state)
		{
		case EnemyLaserPointer.State.SEARCH:
			if (!this.m_lineRenderer.gameObject.active)
			{
				this.m_lineRenderer.gameObject.active = true;
			}
			break;
		case EnemyLaserPointer.State.MOVE_TO_PLAYER:
			if (!this.m_lineRenderer.gameObject.active)
			{
				this.m_lineRenderer.gameObject.active = true;
			}
			this.m_targetPos = this.m_playerModelBehaviour.headCollider.transform.position;
			this.m_startLinePos = this.m_currentPos;
			// The glide lasts until the flash: for example, 1.8 s left with m_timeToFlash of 1
			// gives 0.8 s. It is clamped to zero when the flash is already due.
			this.m_timeToTarget = this.m_enemyFullStateTime - this.m_timeToFlash;
			if (this.m_timeToTarget < 0f)
			{
				this.m_timeToTarget = 0f;
			}
			this.m_fullTimeToTarget = this.m_timeToTarget;
			break;
		case EnemyLaserPointer.State.FLASH:
			LaserFlareManager.Instance.ShowLaserFlare(this.m_model.Weapon.position, this.m_flashDuration);
			this.m_enemyBehaviour.fixShootingPosition(this.m_targetPos);
			this.m_lineRenderer.gameObject.active = false;
			break;
		}
		this.m_state = state;
	}

	private void Update()
	{
		if (this.m_lineRenderer == null)
		{
			return;
		}
		if (this.m_enemyBehaviour.Aiming)
		{
			this.m_timeToTarget -= Time.deltaTime;
			this.m_enemyFullStateTime -= Time.deltaTime;
			// Clamped at zero, so both state tests below stay true once time runs out.
			if (this.m_enemyFullStateTime <= 0f)
			{
				this.m_enemyFullStateTime = 0f;
			}
			switch (this.m_state)
			{
			case EnemyLaserPointer.State.SEARCH:
				if (this.m_enemyFullStateTime <= this.m_timeToAiming)
				{
					this.setState(EnemyLaserPointer.State.MOVE_TO_PLAYER);
				}
				break;
			case EnemyLaserPointer.State.MOVE_TO_PLAYER:
				if (this.m_enemyFullStateTime <= this.m_timeToFlash)
				{
					this.setState(EnemyLaserPointer.State.FLASH);
				}
				break;
			}
			// On arrival the dot holds at the target; in SEARCH a new wander target is picked at
			// once.
			if (this.m_timeToTarget <= 0f)
			{
				this.m_timeToTarget = 0f;
				this.m_currentPos = this.m_targetPos;
				if (this.m_state == EnemyLaserPointer.State.SEARCH)
				{
					this.generateRandomTarget();
				}
			}
			else if (this.m_enemyBehaviour.Aiming)
			{
				// The fraction runs from 0 at the start of the move to 1 on arrival; for example,
				// 0.5 s into a 2 s move puts the dot a quarter of the way.
				this.m_currentPos = Vector3.Lerp(this.m_startLinePos, this.m_targetPos, (this.m_fullTimeToTarget - this.m_timeToTarget) / this.m_fullTimeToTarget);
			}
			Vector3 direction = (this.m_currentPos - this.m_model.Weapon.position).normalized;
			this.m_lineRenderer.SetPosition(0, this.m_model.Weapon.position);
			// The line is drawn 10 units past the dot along the weapon-to-dot direction, so it
			// continues beyond the head.
			this.m_lineRenderer.SetPosition(1, this.m_currentPos + direction * 10f);
		}
		else if (this.m_lineRenderer.gameObject.active)
		{
			this.m_lineRenderer.gameObject.active = false;
		}
	}

	private void generateRandomTarget()
	{
		Vector3 position = this.m_playerModelBehaviour.headCollider.transform.position;
		this.m_startLinePos = this.m_currentPos;
		float deltaX = UnityEngine.Random.Range(-this.m_maxDeltaX, this.m_maxDeltaX);
		float deltaY = UnityEngine.Random.Range(-this.m_maxDeltaY, this.m_maxDeltaY);
		// Only x and y are offset; z keeps the previous target's value.
		this.m_targetPos.x = position.x + deltaX;
		this.m_targetPos.y = position.y + deltaY;
		this.m_fullTimeToTarget = UnityEngine.Random.Range(this.m_minMovingTime, this.m_maxMovingTime);
		this.m_timeToTarget = this.m_fullTimeToTarget;
	}

	private void onEnemySetState(EnemyBehaviourHuman.State state)
	{
		if (this.m_enemyBehaviour == null || this.m_lineRenderer == null)
		{
			return;
		}
		this.m_enemyFullStateTime = this.m_enemyBehaviour.StateTimeLeft;
		// Any state other than Aim cancels the move and hides the line; entering Aim restarts the
		// wandering.
		if (state != EnemyBehaviourHuman.State.Aim)
		{
			this.m_timeToTarget = 0f;
			if (this.m_lineRenderer.gameObject.active)
			{
				this.m_lineRenderer.gameObject.active = false;
			}
		}
		else
		{
			this.setState(EnemyLaserPointer.State.SEARCH);
			this.generateRandomTarget();
		}
	}

	private void onEnemyStateExpired(EnemyBehaviourHuman.State state)
	{
	}
}
