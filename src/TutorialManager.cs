using UnityEngine;

/// <summary>
/// The tutorial of the first three missions: which step runs, and whether the tutorial (and the
/// gestures during it) are on. Not a component, so "enabled" can be the static switch the scripts
/// read. HUD_TutorialHandler starts a part as the HUD starts and calls CheckEvents every frame;
/// each step locks the HUD controls for it (HUD_TutorialHandler.LockControls), shows its hint
/// ("tutorial_" + the step's name in lower case) and waits for what the player has to do:
///   first mission: the rebels come; fire (the rifle keeps only its clip); kill until the ammo is
///     out; run to the ammo box; refill in cover; finish the wave off; a blast while the
///     helicopter comes stuns the player a moment; a hurt player uses the medkit; switch weapon
///     and fight on, with scope, airstrike and medkit still locked.
///   second: the snipers come; take the sniper rifle if another weapon is held; zoom; kill a
///     sniper; call the airstrike, then the controls are free.
///   third: the controls are free and the gestures popup asks about gestures once the enemies
///     come; the first enemy grenade sends the player to the right.
/// </summary>
public class TutorialManager
{
	public enum StateId
	{
		START_FIRST_MISSION,
		FIRST_SHOOT,
		FIRST_KILLS,
		FIND_REFILLER,
		REFILL_AMMO,
		FIRST_KILLS_FINISH_OFF,
		HELICOPTER_INCOMING,
		BOOM,
		COME_TO_ONESELF,
		LOW_HEALTH,
		SWITCH_WEAPON,
		SECOND_KILLS,
		START_SECOND_MISSION,
		CHECK_CUR_WEAPON,
		SWITCH_SCOPE,
		ZOOM,
		SNIPERS_KILLS,
		AIRSTRIKE_PRESS,
		START_THIRD_MISSION,
		GRENADE_LAUNCHED
	}

	public static bool enabled;
	public static bool blasted;
	public static bool gesturesEnabled = true;

	static TutorialManager m_instance;

	public static TutorialManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new TutorialManager();
			return m_instance;
		}
	}

	// Seconds the blast's stun and the recovery from it take.
	const float STUN_TIME = 2f;

	StateId m_state;
	// No step waits: the controls stay as the last step left them.
	bool m_free;
	float m_stateTime;
	// What the step compares with: the weapon, kills or position it started with.
	int m_startValue;

	public void StartFirstPart()
	{
		Begin(StateId.START_FIRST_MISSION);
	}

	public void StartSecondPart()
	{
		Begin(StateId.START_SECOND_MISSION);
	}

	public void StartThirdPart()
	{
		Begin(StateId.START_THIRD_MISSION);
	}

	void Begin(StateId first)
	{
		enabled = true;
		blasted = false;
		gesturesEnabled = false;
		Enter(first);
	}

	/// <summary>
	/// Starts a step from all controls on, so a step that locks only some leaves the rest usable.
	/// </summary>
	void Enter(StateId state, params object[] pars)
	{
		m_state = state;
		m_free = false;
		m_stateTime = 0f;
		HUD_TutorialHandler.Instance.UnlockControls();
		HUD_TutorialHandler.Instance.LockControls(state, pars);
		HUD_TutorialHandler.Instance.ShowHintPopup(TextManager.getString("tutorial_" + state.ToString().ToLower()));
	}

	void Free()
	{
		m_free = true;
		HUD_TutorialHandler.Instance.UnlockControls();
		HUD_TutorialHandler.Instance.HideHintPopup();
	}

	/// <summary>
	/// Moves on to the next step once the player has done what the current one asks; nothing once
	/// the mission is over.
	/// </summary>
	public void CheckEvents()
	{
		PlayerBehaviour player = PlayerBehaviour.m_Instance;
		PlayerEngineBehaviour engine = PlayerEngineBehaviour.Instance;
		if (player == null || player.getCurrentWeapon() == null || GameplayManager.m_Instance == null
			|| GameplayManager.m_Instance.status != GameplayManager.Status.Playing)
			return;
		WeaponBehaviour weapon = player.getCurrentWeapon();
		bool enemiesCame = EnemiesManager.Instance.ActiveEnemies.Count > 0;
		m_stateTime += Time.deltaTime;

		if (m_free)
		{
			if (m_state == StateId.START_THIRD_MISSION && GrenadeHandler.HaveGrenades && engine.CurrentPositionID < engine.Points.Count - 1)
			{
				m_startValue = engine.CurrentPositionID;
				Enter(StateId.GRENADE_LAUNCHED);
			}
			return;
		}

		switch (m_state)
		{
		case StateId.START_FIRST_MISSION:
			if (enemiesCame)
			{
				weapon.SetBulletsTotal(weapon.GetClipSize());
				Enter(StateId.FIRST_SHOOT);
			}
			break;
		case StateId.FIRST_SHOOT:
			if (weapon.GetBullets() < weapon.GetClipSize())
				Enter(StateId.FIRST_KILLS);
			break;
		case StateId.FIRST_KILLS:
		case StateId.FIRST_KILLS_FINISH_OFF:
			if (EnemiesManager.Instance.CurrentWaveNumber > 0)
			{
				blasted = false;
				Enter(StateId.HELICOPTER_INCOMING);
			}
			else if (m_state == StateId.FIRST_KILLS && weapon.getCurrentParams.m_bulletsCount <= 0)
				Enter(StateId.FIND_REFILLER, engine.IsRefillerLeft() ? -1 : 1);
			break;
		case StateId.FIND_REFILLER:
			if (engine.CurrentPosition.HasDispencer && !engine.isMoving)
				Enter(StateId.REFILL_AMMO);
			break;
		case StateId.REFILL_AMMO:
			if (weapon.GetBullets() > 0)
				Enter(StateId.FIRST_KILLS_FINISH_OFF);
			break;
		case StateId.HELICOPTER_INCOMING:
			if (blasted)
				Enter(StateId.BOOM);
			break;
		case StateId.BOOM:
			if (m_stateTime >= STUN_TIME)
				Enter(StateId.COME_TO_ONESELF);
			break;
		case StateId.COME_TO_ONESELF:
		case StateId.LOW_HEALTH:
			if (m_state == StateId.COME_TO_ONESELF && m_stateTime < STUN_TIME)
				break;
			if (player.currentHealth < Config.commonSettings.PlayerHealth)
			{
				if (m_state != StateId.LOW_HEALTH)
					Enter(StateId.LOW_HEALTH);
				break;
			}
			m_startValue = player.currentWeaponID;
			Enter(StateId.SWITCH_WEAPON);
			break;
		case StateId.SWITCH_WEAPON:
			if (player.currentWeaponID != m_startValue && !player.isWeaponChanging())
			{
				Enter(StateId.SECOND_KILLS);
				m_free = true;
			}
			break;
		case StateId.START_SECOND_MISSION:
			if (enemiesCame)
				Enter(StateId.CHECK_CUR_WEAPON);
			break;
		case StateId.CHECK_CUR_WEAPON:
		case StateId.SWITCH_SCOPE:
			if (player.isWeaponChanging())
				break;
			if (weapon.getCurrentParams.m_weaponType == WeaponParameters.WeaponType.SniperRifle
				|| !player.m_weaponsObjects.Exists(w => w.getCurrentParams.m_weaponType == WeaponParameters.WeaponType.SniperRifle))
				Enter(StateId.ZOOM);
			else if (m_state == StateId.CHECK_CUR_WEAPON)
				Enter(StateId.SWITCH_SCOPE);
			break;
		case StateId.ZOOM:
			if (player.InScope)
			{
				m_startValue = SessionData.instance.kill_human;
				Enter(StateId.SNIPERS_KILLS);
			}
			break;
		case StateId.SNIPERS_KILLS:
			if (SessionData.instance.kill_human > m_startValue)
				Enter(StateId.AIRSTRIKE_PRESS);
			break;
		case StateId.AIRSTRIKE_PRESS:
			if (FakeStrike.IsActive)
				Free();
			break;
		case StateId.START_THIRD_MISSION:
			if (enemiesCame)
			{
				Free();
				gesturesEnabled = true;
				HUD_TutorialHandler.Instance.ShowGesturesPopup();
			}
			break;
		case StateId.GRENADE_LAUNCHED:
			if (engine.CurrentPositionID != m_startValue || !GrenadeHandler.HaveGrenades)
				Free();
			break;
		}
	}

	/// <summary>
	/// Ends the tutorial (or confirms there is none): every HUD control is unlocked and gestures are
	/// allowed again.
	/// </summary>
	public void Finish()
	{
		enabled = false;
		gesturesEnabled = true;
		if (HUD_TutorialHandler.Instance != null)
			HUD_TutorialHandler.Instance.UnlockControls();
	}
}
