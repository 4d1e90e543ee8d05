/*
 * Drives one soldier through the State values with a per-frame Update. Run and Fire advance by
 * their own movement and shot timers. Every other active state counts down m_stateTimeLeft, and
 * when it runs out OnStateExpired picks the next state. Commands from EnemyInstanceHuman enter
 * this cycle, while m_useCover and m_hideOnly decide between open attacks and the cover cycle, and
 * m_bulletsInClip carries over from burst to burst. OnInstantiate must run before OnSpawn, and
 * OnSpawn before any command, because the commands use the type, model and instance cached there.
 */
using UnityEngine;

/// <summary>
/// Soldier enemy. EnemyInstanceHuman walks it along its path (RunTo) and, at fire nodes and at the
/// end of the path, makes it attack (Fire), hide (CoverEnter) or blow itself up (PrepareSuicide).
/// The attack is a cycle of timed states: Aim, Fire (a burst of ShotsCount bullets, a rocket for
/// rocketeers), Check; Reload when the clip is empty and now and then a grenade Throw instead. At a
/// node with cover (when the type allows covers) each burst is followed by Cover Enter, Hide,
/// Reload if needed, and Exit. A hit that does not kill makes it flinch (Wound), after which it may
/// run to another position. A hit on the head (not by a blast) does HEADSHOT_MULTIPLIER times its
/// damage. Until the player's first shot alerts the enemies, an attack waits in Check (a cover
/// cycle ends there too). Every state change is sent as onEnemySetState (the laser pointer follows
/// it).
/// </summary>
public class EnemyBehaviourHuman : EnemyBehaviour, IEnemyTarget
{
	/// <summary>
	/// Update does nothing in None, Spawn and Dead. Run stays until the next command, Fire ends
	/// itself, and all other states are timed.
	/// </summary>
	public enum State
	{
		None,
		Spawn,
		Run,
		Aim,
		Fire,
		Check,
		Reload,
		Throw,
		CoverEnter,
		CoverHide,
		CoverReload,
		CoverExit,
		Wound,
		Suicide,
		Dead
	}

	/// <summary>
	/// Seconds added to the death animation's length before OnDead is sent. After a suicide
	/// explosion it is the whole delay.
	/// </summary>
	public float m_layAfterDeathTime = 1f;
	/// <summary>
	/// A value of 0 or less makes each turn complete in its first step.
	/// </summary>
	public float m_rotationTime = 0.3f;
	/// <summary>
	/// Inclusive range, measured from this transform to PlayerPosition (one unit above the player
	/// model).
	/// </summary>
	public float minThrowGrenadeDist = 10f;
	public float maxThrowGrenadeDist = 30f;

	/// <summary>
	/// Used to lift a grenade so that, under the same gravity, it reaches the target height exactly
	/// after its fly time.
	/// </summary>
	private const float GRAVITY = 9.81f;
	private const float HEADSHOT_MULTIPLIER = 2f;

	private State m_state = State.None;
	private float m_stateTimeLeft;
	/// <summary>
	/// Kept so AfterWound can resume an interrupted run.
	/// </summary>
	private State m_stateBeforeWound;

	private EnemyTypeDataHuman m_enemyType;
	private EnemyModelHuman m_model;
	private EnemyInstanceHuman m_instance;
	private Animation m_anim;
	private AudioSource m_audio;

	private float m_health;
	private float m_healthTotal;

	private Vector3 m_runTarget;
	/// <summary>
	/// Refilled only by OnSpawn and by the expiry of Reload or CoverReload, so a part-used clip
	/// carries into the next burst.
	/// </summary>
	private int m_bulletsInClip;
	private int m_shotsLeft;
	/// <summary>
	/// Set to 0 when Fire begins, so the first shot goes out on the next frame.
	/// </summary>
	private float m_timeToNextShot;
	private bool m_hasFixedTarget;
	private Vector3 m_fixedTarget;

	// Cover use at the current node: m_useCover while attacking from it, m_hideOnly for a spy.
	private bool m_useCover;
	private bool m_hideOnly;

	private float m_turnFrom;
	private float m_turnTo;
	/// <summary>
	/// A value of -1 means no turn is in progress, and UpdateTurn then does nothing.
	/// </summary>
	private float m_turnElapsed = -1f;

	private int m_playerLayer;
	private int m_splashesLayer;

	public bool Aiming { get { return m_state == State.Aim; } }
	public bool Checking { get { return m_state == State.Check; } }
	public bool Dead { get { return m_state == State.Dead; } }
	public bool Firing { get { return m_state == State.Aim || m_state == State.Fire; } }
	public bool Spawning { get { return m_state == State.Spawn; } }
	public float StateTimeLeft { get { return m_stateTimeLeft; } }

	/// <summary>
	/// Sets Spawn, which Update ignores, so the enemy stays still until the first command.
	/// </summary>
	public override void OnInstantiate()
	{
		m_model = GetComponent<EnemyModelHuman>();
		m_instance = GetComponent<EnemyInstanceHuman>();
		m_anim = m_model.ModelAnimation;
		m_audio = audio;
		m_playerLayer = LayerMask.NameToLayer("Player");
		m_splashesLayer = LayerMask.NameToLayer("Splashes Collision Geometry");
		m_state = State.Spawn;

		if (EnemiesManager.Data.ShadowPrefab != null)
		{
			GameObject shadow = (GameObject)Instantiate(EnemiesManager.Data.ShadowPrefab);
			EnemyShadow enemyShadow = shadow.GetComponent<EnemyShadow>();
			if (enemyShadow != null)
				enemyShadow.SetShadowSource(transform);
		}
	}

	public void OnSpawn()
	{
		// The type comes from the instance, so OnSpawn must follow the instance's Set. Health and
		// the clip start full here.
		m_enemyType = m_instance.GetEnemyType() as EnemyTypeDataHuman;
		m_health = m_healthTotal = m_enemyType.Health;
		m_bulletsInClip = m_enemyType.ClipSize;
		m_audio.clip = EnemiesManager.Data.ShotSound;

		// The GetComponent check keeps a second laser pointer from being added if OnSpawn runs
		// again.
		if (m_enemyType.m_hasLaserPointer && m_enemyType.m_laserPointerMaterial != null && GetComponent<EnemyLaserPointer>() == null)
		{
			EnemyLaserPointer laser = gameObject.AddComponent<EnemyLaserPointer>();
			laser.m_lineRendererMaterial = m_enemyType.m_laserPointerMaterial;
			laser.m_startWidth = m_enemyType.m_laserPointerStartWidth;
			laser.m_endWidth = m_enemyType.m_laserPointerEndWidth;
			laser.m_timeToAiming = m_enemyType.m_laserPointerTimeToPlayer;
			laser.m_timeToFlash = m_enemyType.m_laserPointerTimeToFlash;
			laser.m_flashDuration = m_enemyType.m_laserPointerFlashDuration;
			laser.m_maxDeltaX = m_enemyType.m_laserPointerMaxDeltaX;
			laser.m_maxDeltaY = m_enemyType.m_laserPointerMaxDeltaY;
			laser.m_minMovingTime = m_enemyType.m_laserPointerMinMovingTime;
			laser.m_maxMovingTime = m_enemyType.m_laserPointerMaxMovingTime;
		}
	}

	// ---- commands from EnemyInstanceHuman

	public void RunTo(Vector3 position)
	{
		if (Dead)
			return;
		m_runTarget = position;
		// A run drops the previous node's cover use, and the next Fire decides it again.
		m_useCover = m_hideOnly = false;
		TurnTo(position);
		SetState(State.Run, 0f);
		string run = m_model.m_modelData.Run;
		if (run != null && m_anim != null)
		{
			// This matches the feet to the movement. For example, RunSpeed 6 with DefaultRunSpeed
			// 3 plays the run at double speed.
			m_anim[run].speed = m_enemyType.RunSpeed / m_model.m_modelData.DefaultRunSpeed;
			m_anim.CrossFade(run);
		}
	}

	public void Fire()
	{
		if (Dead)
			return;
		m_hideOnly = false;
		// Cover is decided per node at the moment of Fire.
		m_useCover = m_enemyType.AllowCovers && NodeHasCover();
		TurnTo(PlayerPosition());
		if (m_useCover)
			StartCover();
		else
			NextAttack();
	}

	public void CoverEnter()
	{
		if (Dead)
			return;
		// With m_hideOnly set, the cover cycle never shoots or reloads and always ends in Check.
		m_hideOnly = true;
		m_useCover = true;
		StartCover();
	}

	public void PrepareSuicide()
	{
		if (Dead)
			return;
		TurnTo(PlayerPosition());
		// The countdown reuses AimDuration. Hits do not interrupt it, because OnHit skips the
		// wound in Suicide.
		SetState(State.Suicide, m_enemyType.AimDuration);
		PlayAnimation(m_model.m_modelData.Idle);
	}

	/// <summary>
	/// The next shot goes exactly to this point (where the laser pointer flashed).
	/// </summary>
	public void fixShootingPosition(Vector3 targetPos)
	{
		m_hasFixedTarget = true;
		m_fixedTarget = targetPos;
	}

	/// <summary>
	/// Zeroing the time makes the next Update expire Check and call NextAttack, which now proceeds
	/// past the alert test. Hide-only enemies are left waiting.
	/// </summary>
	void OnAlert()
	{
		// An attack waiting for the alert starts at once.
		if (m_state == State.Check && !m_hideOnly)
			m_stateTimeLeft = 0f;
	}

	// ---- states

	private void SetState(State state, float time)
	{
		m_state = state;
		m_stateTimeLeft = time;
		// The timer and the message are reset even when the state does not change.
		SendMessage("onEnemySetState", state, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (m_state == State.None || m_state == State.Spawn || m_state == State.Dead)
			return;

		// Turning advances in every active state, including Run and Fire, before the state's own
		// work.
		UpdateTurn();

		switch (m_state)
		{
			case State.Run:
				UpdateRun();
				return;
			case State.Fire:
				UpdateFire();
				return;
		}

		// The expired state is captured first, and OnStateExpired acts on it even if a receiver of
		// onEnemyStateExpired has changed m_state in the meantime.
		m_stateTimeLeft -= Time.deltaTime;
		if (m_stateTimeLeft <= 0f)
		{
			State expired = m_state;
			SendMessage("onEnemyStateExpired", expired, SendMessageOptions.DontRequireReceiver);
			OnStateExpired(expired);
		}
	}

	private void UpdateRun()
	{
		// Moves in a straight line and snaps onto the target when within one step. For example,
		// RunSpeed 5 at 0.02 s per frame gives a step of 0.1, so a distance of 0.08 lands exactly.
		// Arrival does not leave Run.
		Vector3 toTarget = m_runTarget - transform.position;
		float step = m_enemyType.RunSpeed * Time.deltaTime;
		if (toTarget.magnitude <= step)
			transform.position = m_runTarget;
		else
			transform.position += toTarget.normalized * step;
	}

	private void UpdateFire()
	{
		m_timeToNextShot -= Time.deltaTime;
		if (m_timeToNextShot > 0f)
			return;
		// This test only runs once the shot timer has elapsed, so Check begins one shot interval
		// after the last shot. With 4 BulletsPerSecond and ShotsCount 3, shots come at 0, 0.25 and
		// 0.5 s and Check starts at 0.75 s. A clip of 2 would end the burst at 0.5 s instead.
		if (m_shotsLeft <= 0 || m_bulletsInClip <= 0)
		{
			SetState(State.Check, m_enemyType.CheckDuration);
			PlayAnimation(m_model.m_modelData.Idle);
			return;
		}
		m_timeToNextShot = 1f / m_enemyType.BulletsPerSecond;
		--m_shotsLeft;
		--m_bulletsInClip;
		DoShot();
	}

	private void OnStateExpired(State state)
	{
		switch (state)
		{
			case State.Aim:
				SetState(State.Fire, 0f);
				m_shotsLeft = m_enemyType.ShotsCount;
				m_timeToNextShot = 0f;
				PlayAnimation(m_model.m_modelData.Shoot);
				break;
			case State.Check:
			case State.Throw:
				NextAttack();
				break;
			case State.Reload:
				m_bulletsInClip = m_enemyType.ClipSize;
				NextAttack();
				break;
			case State.CoverEnter:
				SetState(State.CoverHide, m_enemyType.CoverHideDuration);
				PlayAnimation(CoverAnimation(m_model.m_modelData.CoverCenterIdle, m_model.m_modelData.CoverLeftIdle, m_model.m_modelData.CoverRightIdle));
				break;
			case State.CoverHide:
				// Hide-only enemies never reload in cover.
				if (!m_hideOnly && m_bulletsInClip <= 0)
				{
					SetState(State.CoverReload, m_enemyType.CoverReloadDuration);
					PlayAnimation(CoverAnimation(m_model.m_modelData.CoverCenterReload, m_model.m_modelData.CoverLeftReload, m_model.m_modelData.CoverRightReload));
				}
				else
				{
					ExitCover();
				}
				break;
			case State.CoverReload:
				m_bulletsInClip = m_enemyType.ClipSize;
				ExitCover();
				break;
			case State.CoverExit:
				// Only an alerted attacker comes out to aim. Anyone else waits in Check, where
				// OnAlert can cut the wait short unless the enemy is hide-only.
				if (m_hideOnly || !EnemiesManager.Instance.Alerted)
				{
					SetState(State.Check, m_enemyType.CheckDuration);
					PlayAnimation(m_model.m_modelData.Idle);
				}
				else
				{
					StartAim();
				}
				break;
			case State.Wound:
				AfterWound();
				break;
			case State.Suicide:
				Explode();
				break;
		}
	}

	/// <summary>
	/// After a burst (or at the start of an attack): reload when the clip is empty, go back into
	/// cover when attacking from one, sometimes throw a grenade, otherwise aim again. Before the
	/// alert the enemy keeps checking instead.
	/// </summary>
	private void NextAttack()
	{
		// The order of checks matters. While m_useCover is set, every attack goes back into cover,
		// so the open Reload and grenades are never reached and reloading happens in CoverHide
		// instead.
		if (!EnemiesManager.Instance.Alerted || m_hideOnly)
		{
			SetState(State.Check, m_enemyType.CheckDuration);
			PlayAnimation(m_model.m_modelData.Idle);
			return;
		}
		if (m_useCover)
		{
			StartCover();
			return;
		}
		if (m_bulletsInClip <= 0)
		{
			SetState(State.Reload, m_enemyType.ReloadDuration);
			PlayAnimation(m_model.m_modelData.Reload);
			return;
		}
		if (CanThrowGrenade())
		{
			ThrowGrenade();
			return;
		}
		StartAim();
	}

	private void StartAim()
	{
		TurnTo(PlayerPosition());
		SetState(State.Aim, m_enemyType.AimDuration);
		PlayAnimation(m_model.m_modelData.Idle);
	}

	private void StartCover()
	{
		SetState(State.CoverEnter, m_enemyType.CoverEnterDuration);
		PlayAnimation(CoverAnimation(m_model.m_modelData.CoverCenterEnter, m_model.m_modelData.CoverLeftEnter, m_model.m_modelData.CoverRightEnter));
	}

	private void ExitCover()
	{
		SetState(State.CoverExit, m_enemyType.CoverExitDuration);
		PlayAnimation(CoverAnimation(m_model.m_modelData.CoverCenterExit, m_model.m_modelData.CoverLeftExit, m_model.m_modelData.CoverRightExit));
	}

	private bool NodeHasCover()
	{
		// No current node counts as no cover.
		NavigationNode node = m_instance.GetCurrentNavigationNode();
		return node != null && node.HaveCover();
	}

	private string CoverAnimation(string center, string left, string right)
	{
		// Left or Right cover picks the side animation. Any other case, including having no node,
		// uses the center one.
		NavigationNode node = m_instance.GetCurrentNavigationNode();
		if (node != null && node.CoverType == NavigationNode.NodeCoverType.Left)
			return left;
		if (node != null && node.CoverType == NavigationNode.NodeCoverType.Right)
			return right;
		return center;
	}

	// ---- shooting

	private Vector3 PlayerPosition()
	{
		// Aiming and the grenade range use this raised point, but the grenade itself flies to the
		// model position without the offset.
		return PlayerModelBehaviour.Instance.GetModelTransform().position + Vector3.up;
	}

	private Vector3 ShotOrigin()
	{
		// Without a weapon transform, shots start 1.5 units above the enemy's feet.
		return m_model.Weapon != null ? m_model.Weapon.position : transform.position + Vector3.up * 1.5f;
	}

	private void DoShot()
	{
		Vector3 from = ShotOrigin();
		Vector3 to;
		if (m_hasFixedTarget)
		{
			to = m_fixedTarget;
			// A fixed target is used up by a single shot.
			m_hasFixedTarget = false;
		}
		else
		{
			Vector2 min = m_enemyType.ShootingDeltaMin;
			Vector2 max = m_enemyType.ShootingDeltaMax;
			// Each axis gets a magnitude between min and max with a random sign, in world X and Y.
			// For example, min 0.2 and max 0.5 put a shot 0.2 to 0.5 to either side, never dead
			// center.
			float dx = Random.Range(min.x, max.x) * (Random.value > 0.5f ? 1f : -1f);
			float dy = Random.Range(min.y, max.y) * (Random.value > 0.5f ? 1f : -1f);
			to = PlayerPosition() + new Vector3(dx, dy, 0f);
		}

		PlayAnimation(m_model.m_modelData.Shoot);
		m_model.DoMuzzleFlash();

		// Rocketeers spend shots and clip in the same way, but skip the shot sound, the raycast
		// and the miss sound.
		if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Rocketeer)
		{
			LaunchRocket(from, to);
			return;
		}

		m_audio.Play();
		bool playerHit = false;
		RaycastHit res;
		// The ray, unlimited in length, collides only with splash geometry and the player layer
		// and passes through everything else.
		if (Physics.Raycast(from, to - from, out res, Mathf.Infinity, (1 << m_splashesLayer) | (1 << m_playerLayer)))
		{
			HitParametersObject hitParams = HitParametersObject.create(res, from, m_enemyType.ShotDamage, false, WeaponParameters.WeaponType.Gun);
			if (res.collider.gameObject.layer == m_splashesLayer)
			{
				res.transform.SendMessage("onHit", hitParams, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				playerHit = true;
				HUD_ControlsEventsHandling.Instance.AddPainIndicator(from);
				PlayerBehaviour.m_Instance.onHit(hitParams);
			}
			BulletTrailsManager.Instance.Shoot(m_enemyType.TrailType, from, res.point);
		}
		else
		{
			// A miss draws the trail 10 units beyond the aim point.
			BulletTrailsManager.Instance.Shoot(m_enemyType.TrailType, from, to + (to - from).normalized * 10f);
		}
		// The miss sound also plays when the ray stops on splash geometry.
		if (!playerHit && m_enemyType.SoundMiss != null)
			AudioManager.Play(m_enemyType.SoundMiss);
	}

	/// <summary>
	/// A straight rocket that reaches the aim point in RocketFlyTime, as the tank's.
	/// </summary>
	private void LaunchRocket(Vector3 from, Vector3 to)
	{
		GameObject rocket = (GameObject)Instantiate(EnemiesManager.Data.RocketPrefab, from, Quaternion.LookRotation(to - from));
		Projectile projectile = rocket.GetComponent<Projectile>();
		if (projectile)
			projectile.m_damage = m_enemyType.ShotDamage;
		IgnoreOwnColliders(rocket);
		rocket.rigidbody.useGravity = false;
		// The rocket moves at constant speed with no gravity. For example, a target 40 units away
		// with RocketFlyTime 2 gives 20 units per second.
		rocket.rigidbody.velocity = (to - from) / m_enemyType.RocketFlyTime;
		DelayedDestroyer dd = rocket.AddComponent<DelayedDestroyer>();
		// Cleans the rocket up one second after it should have arrived.
		dd.Delay = m_enemyType.RocketFlyTime + 1;
		HUD_MessageManager.Instance.AddMessage(TextManager.getString("missile_launch"), 2, m_enemyType.RocketFlyTime, true);
	}

	private bool CanThrowGrenade()
	{
		// The random roll comes before the range check. GrenadeProbability 0.3 passes about 30% of
		// the NextAttack calls that get this far.
		if (EnemiesManager.Data.GrenadePrefab == null || Random.value >= m_enemyType.GrenadeProbability)
			return false;
		float distance = (PlayerPosition() - transform.position).magnitude;
		return distance >= minThrowGrenadeDist && distance <= maxThrowGrenadeDist;
	}

	/// <summary>
	/// Lobs a grenade that lands at the player after RocketFlyTime.
	/// </summary>
	private void ThrowGrenade()
	{
		TurnTo(PlayerPosition());
		string throwAnimation = m_model.m_modelData.Throw;
		// The Throw state lasts the animation's length, or 1 s without one.
		float time = throwAnimation != null && m_anim != null ? m_anim[throwAnimation].length : 1f;
		SetState(State.Throw, time);
		PlayAnimation(throwAnimation);

		Vector3 from = ShotOrigin();
		Vector3 to = PlayerModelBehaviour.Instance.GetModelTransform().position;
		float flyTime = m_enemyType.RocketFlyTime;
		GameObject grenade = (GameObject)Instantiate(EnemiesManager.Data.GrenadePrefab, from, Quaternion.identity);
		grenade.AddComponent<GrenadeHandler>();
		Projectile projectile = grenade.GetComponent<Projectile>();
		if (projectile)
			projectile.m_damage = m_enemyType.GrenadeDamage;
		IgnoreOwnColliders(grenade);
		grenade.rigidbody.useGravity = true;
		// The vertical part is Δy/t + ½gt, so after t the height change is exactly Δy. For
		// example, t = 2 and a flat target 20 away gives a velocity of (10, 9.81, 0) and a peak
		// about 4.9 units up at 1 s.
		grenade.rigidbody.velocity = (to - from) / flyTime + Vector3.up * (0.5f * GRAVITY * flyTime);
		DelayedDestroyer dd = grenade.AddComponent<DelayedDestroyer>();
		dd.Delay = flyTime + 2;
	}

	/// <summary>
	/// Keeps a launched projectile from striking the thrower's own hit zones.
	/// </summary>
	private void IgnoreOwnColliders(GameObject thrown)
	{
		Collider thrownCollider = thrown.collider;
		if (thrownCollider == null)
			return;
		if (m_model.HeadCollider != null)
			Physics.IgnoreCollision(thrownCollider, m_model.HeadCollider);
		if (m_model.BodyCollider != null)
			Physics.IgnoreCollision(thrownCollider, m_model.BodyCollider);
	}

	// ---- hits and death

	public void OnHit(HitParametersObject hitParams)
	{
		if (Dead)
			return;

		float damage = hitParams.m_damage;
		// For example, 15 damage to the head becomes 30, while a blast counts the same on the head
		// as on the body.
		if (hitParams.m_bodyPart == HitParametersObject.BodyPart.Head && !hitParams.m_isAreaHit)
			damage *= HEADSHOT_MULTIPLIER;
		m_health -= damage;
		if (Debug.isDebugBuild && SessionData.instance.missionType != MissionData.Type.Arcade)
			Utils.ShowEnemiesValue(transform.position, damage);

		// Death is checked before the wound, so a lethal hit never plays a flinch.
		if (m_health <= 0)
		{
			DoDeath(hitParams);
			return;
		}

		// A hit during a wound does not restart it.
		if (m_state == State.Wound || m_state == State.Suicide)
			return;
		m_stateBeforeWound = m_state;
		SetState(State.Wound, m_enemyType.WoundRecoverDuration);
		PlayAnimation(m_model.m_modelData.Wound);
	}

	private void AfterWound()
	{
		if (m_stateBeforeWound == State.Run)
		{
			Vector3 target = m_runTarget;
			bool useCover = m_useCover;
			RunTo(target);
			// RunTo clears m_useCover, so it is restored here for the resumed run.
			m_useCover = useCover;
			return;
		}
		// When the instance reports that it handled the wound, the behaviour does nothing more.
		if (m_instance.ActionAfterWound())
			return;
		// A wounded enemy that may hide takes the cover of its node from now on.
		if (!m_useCover && m_enemyType.CoverWhenWounded && NodeHasCover())
			m_useCover = true;
		if (m_useCover)
			StartCover();
		else
			NextAttack();
	}

	private void DoDeath(HitParametersObject hitParams)
	{
		// Entering Dead first stops Update and makes OnHit ignore any later hits.
		SetState(State.Dead, 0f);
		m_model.DisableHitZones();

		bool headshot = hitParams.m_bodyPart == HitParametersObject.BodyPart.Head && !hitParams.m_isAreaHit;
		// Civilians count no kills, headshot events or arcade score.
		if (!m_enemyType.IsCivilian)
		{
			GameStatistics.addValue("kills");
			GameStatistics.addKillByWeapon(hitParams.m_weaponType);
			if (headshot)
				GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.Headshot);

			SessionData session = SessionData.instance;
			if (session.missionType == MissionData.Type.Arcade)
			{
				float score = m_enemyType.Health;
				int currentMissionIndex = SaveManager.instance.GetLocationCurrentMissionIndex(session.missionData.location_id, MissionData.Type.Arcade);
				// Worked example: Health 20, wave 1, 5 waves per mission, mission index 2 and wave
				// coefficient 0.1 give 20 × (1 + 11 × 0.1) = 42. Adding 50 distance × 0.2 gives
				// 52. Zero multikill and headshot values leave it at 52 for a non-boss.
				score *= 1.0f + (EnemiesManager.Instance.CurrentWaveNumber + Config.commonSettings.m_arcadeWavesCount * currentMissionIndex) * Config.commonSettings.m_arcadeScoreWaveCoeff;
				score += hitParams.m_hit.distance * Config.commonSettings.m_arcadeScoreDistanceCoeff;
				score *= 1.0f + session.Multikill * Config.commonSettings.m_arcadeScoreMultikillCoeff;
				score *= 1.0f + session.HeadshotsOnly * Config.commonSettings.m_arcadeScoreHeadshotsCoeff;
				if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Boss)
					score *= Config.commonSettings.m_arcadeScoreBossCoeff;
				int intScore = session.incScores((int)score);
				Utils.ShowEnemiesValue(transform.position, intScore);
				Debug.Log("ARCADE MODE score +" + intScore);
			}
		}

		string deathAnimation = m_model.m_modelData.Death;
		AudioClip deathSound = EnemiesManager.Data.BulletDieSound;
		if (hitParams.m_isAreaHit)
		{
			// An explosion death uses the explosion animation when the model has one, and the
			// explosion sound.
			deathAnimation = m_model.m_modelData.DeathExplosion ?? deathAnimation;
			deathSound = EnemiesManager.Data.ExplodeDieSound;
		}
		else if (hitParams.m_weaponType == WeaponParameters.WeaponType.Shotgun)
		{
			deathAnimation = m_model.m_modelData.DeathShotgun ?? deathAnimation;
		}
		// A headshot sound can never replace the explosion sound, because a headshot already
		// excludes area hits.
		if (headshot)
			deathSound = EnemiesManager.Data.HeadshotDieSound;
		PlayAnimation(deathAnimation);
		AudioManager.Play(deathSound);

		m_enemyType.ProcessDeath();

		// For example, a 1.2 s death animation plus 1 gives OnDead after 2.2 s.
		float lieTime = m_layAfterDeathTime;
		if (deathAnimation != null && m_anim != null)
			lieTime += m_anim[deathAnimation].length;
		Invoke("SendDead", lieTime);
	}

	/// <summary>
	/// The kamikaze's end: an explosion of GrenadeDamage where it stands, which takes it too.
	/// </summary>
	private void Explode()
	{
		// Uses the jeep explosion prefab with GrenadeDamage and hides the renderers instead of
		// playing a death animation. This path counts no kill.
		SetState(State.Dead, 0f);
		m_model.DisableHitZones();
		GameObject explosionObject = (GameObject)Instantiate(EnemiesManager.Data.JeepExplosionPrefab, transform.position, Quaternion.identity);
		Explosion explosion = explosionObject.GetComponent<Explosion>();
		if (explosion != null)
			explosion.SetDamage(m_enemyType.GrenadeDamage);
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = false;
		Invoke("SendDead", m_layAfterDeathTime);
	}

	private void SendDead()
	{
		SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
	}

	public float GetHealthPercentage()
	{
		// The value goes below 0 after overkill. For example, a 10-health enemy hit for 30 reports
		// -2.
		return m_health / m_healthTotal;
	}

	// ---- looks

	private void PlayAnimation(string animationName)
	{
		if (animationName != null && m_anim != null)
			m_anim.CrossFade(animationName);
	}

	/// <summary>
	/// Turns to face the point (about the vertical axis only) over m_rotationTime.
	/// </summary>
	private void TurnTo(Vector3 point)
	{
		Vector3 direction = point - transform.position;
		direction.y = 0f;
		// Skips points at or almost at the enemy's position, which give no direction to face.
		if (direction.sqrMagnitude < 1e-6f)
			return;
		m_turnFrom = transform.eulerAngles.y;
		m_turnTo = Quaternion.LookRotation(direction).eulerAngles.y;
		m_turnElapsed = 0f;
		// The first step uses the current frame's deltaTime at once.
		UpdateTurn();
	}

	private void UpdateTurn()
	{
		if (m_turnElapsed < 0f)
			return;
		m_turnElapsed += Time.deltaTime;
		float t = m_rotationTime > 0f ? Mathf.Min(1f, m_turnElapsed / m_rotationTime) : 1f;
		// LerpAngle takes the short way round, so turning from 350° to 10° sweeps 20° through 0.
		transform.rotation = Quaternion.Euler(0f, Mathf.LerpAngle(m_turnFrom, m_turnTo, t), 0f);
		if (t >= 1f)
			m_turnElapsed = -1f;
	}
}
