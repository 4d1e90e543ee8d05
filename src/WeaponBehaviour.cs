/*
 * Drives one player weapon: it loads the model and its attachments on awake, fires shots, tracks
 * ammo, spread and crits, and draws a launch-path preview for launchers. DoShot handles a trigger
 * pull: it checks cooldown and ammo, calls proccessShot once per pellet with a random crosshair
 * offset, then widens the spread and decides whether the following shot is a crit. proccessShot
 * does one of three things: it hands off to an LTS manager, spawns a physics projectile, or
 * raycasts and sends onHit with a range-scaled damage from getDamage. The raycast may first home
 * onto an enemy near the crosshair. onUpdate ticks the cooldown, animates the spread coefficient
 * toward its target, counts down crit windows and refreshes the launcher preview. Ammo is held as
 * a clip count in m_bullets and a total in m_currentParams.m_bulletsCount, and both fall with each
 * shot.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponBehaviour : MonoBehaviour {
    /// <summary>
    /// Upper bound on samples in the shared trajectory buffer; CreateGrenadePathCurve stops storing
    /// points once it is reached, so the preview line has at most 100 vertices.
    /// </summary>
    const int MAX_TRAJECTORY_POINTS_COUNT = 100;
	
	/// <summary>
	/// Exposes the per-instance parameter copy that firing, ammo and scope code read and change,
	/// not m_baseParams.
	/// </summary>
	public WeaponParameters getCurrentParams
	{
		get { return m_currentParams; }
	}



    public string m_weaponModel;
    /// <summary>
    /// Resources path prefix; onAwake loads this prefix plus m_weaponModel, so a model name "Rifle"
    /// resolves to "Weapon/Rifle".
    /// </summary>
    private static string WEAPON_ASSET_PREFIX = "Weapon/";

    [HideInInspector]
    public string m_weaponItemID;

    /// <summary>
    /// Seconds accumulated toward the next clip granted by RefillAmmoFromPlayerPosition; the
    /// remainder carries over after each grant and is cleared when refilling stops.
    /// </summary>
    float m_timeToRefillAmmo = 0.0f;

    protected LineRenderer m_launchPathRenderer = null;
    public bool m_alwaysShowLaunchPath = false;

    /// <summary>
    /// Read only in onAwake, where it is updated from config and duplicated into m_currentParams;
    /// everything after awake reads and changes the copy.
    /// </summary>
    public WeaponParameters m_baseParams;
    protected WeaponParameters m_currentParams;

    private Transform m_handDummy;

    public GameObject m_secondayWeaponPrefab = null;
    private WeaponBehaviour m_secondaryWeapon = null;
    /// <summary>
    /// Set by setShootingFlag; together with m_alwaysShowLaunchPath it decides the launcher
    /// preview's visibility each frame.
    /// </summary>
    private bool m_isShooting = false;

    public GameObject m_muzzleFlashModel;
    MuzzleFlash m_muzzleFlash = null;
    Transform m_muzzleFlashDummyTransform = null;

    Transform m_projectileLaunchPosition = null;
    /// <summary>
    /// Rounds in the current clip. The total carried, clip included, lives in
    /// m_currentParams.m_bulletsCount; DoShot lowers both by one per pellet, and ReloadFinish
    /// refills this from the total.
    /// </summary>
    int m_bullets;
    /// <summary>
    /// Shot cooldown in seconds. DoShot sets it to m_shotDuration and refuses to fire while it is
    /// positive; onUpdate subtracts frame time without clamping, so it goes negative between shots.
    /// </summary>
    float m_timeToNextShot;
    /// <summary>
    /// Holds the result of the most recent Physics.Raycast in proccessShot.
    /// </summary>
    RaycastHit m_hit;

    protected bool m_isScopeMode = false;

    private GameObject m_holeObj;
    /// <summary>
    /// Countdown after which the spread decays to its minimum; incWanderCoef arms it and onUpdate
    /// runs it down.
    /// </summary>
    protected float m_timeBeforeResetWander = 0.0f;
    //  ---------- Wander animation Vars--------
    private float m_wanderAnimTime;
    /// <summary>
    /// The spread coefficient animates from m_wanderLastCoef to m_wanderResultCoef over
    /// m_wanderAnimTime seconds; this counts elapsed time, and onUpdate lerps m_wanderCurrentCoef
    /// (the value DoShot reads) by their ratio.
    /// </summary>
    private float m_wanderCurrentTime;
    private float m_wanderResultCoef = 1.0f;
    private float m_wanderCurrentCoef = 1.0f;
    private float m_wanderLastCoef = 1.0f;
    /// <summary>
    /// Fixed duration of an increase in spread, so each shot's widening reaches its target in 0.05
    /// s, while decreases use a time scaled to the size of the drop.
    /// </summary>
    private float m_wanderIncTime = 0.05f;

    /// <summary>
    /// Remaining seconds of a timed crit window; while it is positive, onUpdate keeps
    /// m_isCritForNextShot set.
    /// </summary>
    private float m_critsTimeRemain = 0f;
    /// <summary>
    /// Whether the shot being fired is a crit; DoShot decides it after each shot for the next one,
    /// and proccessShot and getDamage read it to scale damage.
    /// </summary>
    private bool m_isCritForNextShot = false;

    /// <summary>
    /// Squared effective ranges let getDamage compare squared distances without a square root; the
    /// 10000 defaults (100 units) are replaced in onAwake.
    /// </summary>
    protected float m_effectiveRange1Sqr = 10000.0f;
    protected float m_effectiveRange2Sqr = 10000.0f;

    private BulletShellsEmitter m_bulletShellsEmitter;

    /// <summary>
    /// Static buffer shared by every instance. CreateGrenadePathCurve fills it and sets
    /// s_curvePointsCount, and updateLaunchPath copies those points into its own LineRenderer right
    /// after the call.
    /// </summary>
    private static Vector3[] s_curvePoints = new Vector3[MAX_TRAJECTORY_POINTS_COUNT];
    private static int s_curvePointsCount = 0;


    public WeaponBehaviour getSecondaryWeapon()
    {
        return m_secondaryWeapon;
    }

    public void resetTimeToRefillAmmo()
    {
        m_timeToRefillAmmo = 0.0f;
    }

    public void setShootingFlag(bool isShooting)
    {
        m_isShooting = isShooting;
        // SendMessage reaches every component on this GameObject; DontRequireReceiver keeps it
        // from logging an error when none of them handles onShootingStart or onShootingStop.
        SendMessage(isShooting ? "onShootingStart" : "onShootingStop", SendMessageOptions.DontRequireReceiver);
        // For launchers that fire on button release, the path preview is shown while the button is
        // held and hidden when it is let go.
        if (m_currentParams.m_weaponType == WeaponParameters.WeaponType.Launcher && m_currentParams.m_shootByReleaseFireButton)
        {
            enableLaunchPathRenderer(m_isShooting);
        }
    }
    public void setSecondaryShootingFlag(bool isShooting)
    {
        if (m_secondaryWeapon)
            m_secondaryWeapon.setShootingFlag(isShooting);
    }

    public void setSecondaryWeapon(WeaponBehaviour weapon)
    {
        m_secondaryWeapon = weapon;
    }

    public bool hasSecondaryWeapon()
    {
        return m_secondaryWeapon != null;
    }


    /// <summary>
    /// The division is done on ints before the result becomes a float, so the percentage is
    /// truncated: 7 rounds of a 30-round clip gives 700 / 30 = 23.
    /// </summary>
    public float GetBulletsInClipPercentage()
    {
        return 100 * GetBullets() / GetClipSize();
    }

    public Transform getHandDummy()
    {
        return m_handDummy;
    }

    public bool IsScopeMode
    {
        get { return m_isScopeMode; }
    }

	/// <summary>
	/// The animated spread value DoShot uses, which may still be moving toward m_wanderResultCoef.
	/// </summary>
	public float currentWanderCoeff
	{
		get
		{
            return m_wanderCurrentCoef;
		}
	}


    /// <summary>
    /// Bit mask for the "Player" layer, built in Awake and inverted in proccessShot so that hitscan
    /// rays pass through the player's own colliders.
    /// </summary>
    private int m_playerLayerMask = 0;
    

    void Awake()
    {
        // onAwake runs first so subclasses can extend setup; the mask set below is read only when
        // shots are processed.
        onAwake();

        // Always ignore player(own) collider
        m_playerLayerMask = 1 << LayerMask.NameToLayer("Player");
    }

    void Start()
    {
        onStart();
    }

    void setParentWeapon(WeaponBehaviour parentWeapon)
    {
        // Parented under the primary weapon at its origin, so the secondary weapon moves with it.
        transform.parent = parentWeapon.transform;
        transform.localPosition = Vector3.zero;
    }

    protected virtual void onAwake()
    {
        if (string.IsNullOrEmpty(m_weaponModel))
        {
            Debug.Log("ERROR!!!!!!!! WeaponBehaviour::onAwake() m_weaponModel doesn't setted");
        }

        // Resources.Load returns null when nothing exists at the path; that case only logs below
        // and leaves m_modelAnimation unset.
        GameObject model = Resources.Load(WEAPON_ASSET_PREFIX + m_weaponModel) as GameObject;

        if (model != null)
        {
            model = Instantiate(model) as GameObject;
            if (model != null)
            {
                // Attached at the weapon's origin with no local rotation, so the model follows
                // this transform.
                model.transform.parent = gameObject.transform;
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
            }
            
            m_modelAnimation = model.animation;
            // Animations start only through PlayShotAnimation.
            m_modelAnimation.playAutomatically = false;
        }
        else
        {
            Debug.Log("ERROR!!!!!!!! WeaponBehaviour::onAwake() resource with name \"" + m_weaponModel + "\" not found");
        }

        // The secondary weapon is a full WeaponBehaviour with its own ammo and cooldown; this
        // class only forwards shooting flags and DoSecondaryShot to it.
        if (m_secondayWeaponPrefab)
        {
            GameObject go = (GameObject)Instantiate(m_secondayWeaponPrefab);
            m_secondaryWeapon = go.GetComponent<WeaponBehaviour>();
            m_secondaryWeapon.gameObject.transform.localPosition = Vector3.zero;
            m_secondaryWeapon.setParentWeapon(this);
        }

        // The muzzle dummy places the flash. proccessShot also uses it as the origin for homing
        // distance, bullet trails and PlayerTrailsManager shots.
        m_muzzleFlashDummyTransform = Utils.FindTransform(gameObject.transform, "dummy_muzzleFlash");
        if (m_muzzleFlashDummyTransform && m_muzzleFlashModel)
        {
            GameObject go = (GameObject)Instantiate(m_muzzleFlashModel, m_muzzleFlashDummyTransform.position, m_muzzleFlashDummyTransform.rotation);
            go.transform.parent = gameObject.transform;
            m_muzzleFlash = go.AddComponent<MuzzleFlash>();
        }

        m_handDummy = transform;

        if (m_baseParams)
        {
            // Config values are applied to the base params, which are then copied; m_currentParams
            // is the object that DoShot, refills and scope switching change.
            m_baseParams.updateFromConfig(m_weaponItemID);
            m_currentParams = m_baseParams.duplicate();
        }

        // A fresh weapon starts with a full clip and no cooldown.
        m_bullets = m_currentParams.m_clipSize;
        m_timeToNextShot = 0.0f;

        // Squared once here for getDamage; for example, ranges 10 and 30 become 100 and 900.
        m_effectiveRange1Sqr = m_currentParams.m_effectiveRange1 * m_currentParams.m_effectiveRange1;
        m_effectiveRange2Sqr = m_currentParams.m_effectiveRange2 * m_currentParams.m_effectiveRange2;

        m_timeBeforeResetWander = 0.0f;


        // Spread starts at the hip-fire minimum.
        m_wanderCurrentCoef = m_currentParams.m_wanderCoefMin;
        m_wanderResultCoef = m_wanderCurrentCoef;

        m_projectileLaunchPosition = Utils.FindTransform(gameObject.transform, "dummy_launchPosition");
        // The preview line is built only for launchers that have both a launch dummy and a path
        // material; without it, enableLaunchPathRenderer and updateLaunchPath do nothing.
        if (m_currentParams.m_weaponType == WeaponParameters.WeaponType.Launcher && m_projectileLaunchPosition != null &&
            m_currentParams.m_launchPathMaterial != null)
        {
            // A separate child object parented to the weapon, so the line follows the weapon's
            // transform.
            GameObject go = new GameObject("lineRendererObject");
            go.transform.parent = gameObject.transform;
            m_launchPathRenderer = go.AddComponent<LineRenderer>();

            if (m_currentParams.m_launchPathMaterial != null)
            {
                go.renderer.material = m_currentParams.m_launchPathMaterial;
            }

            // Initial visibility; updateLaunchPath recomputes it every frame afterward.
            enableLaunchPathRenderer(m_alwaysShowLaunchPath);
        }

        if (m_currentParams.m_trailObject != null )
        {
            // Registers the trail under this weapon's item ID, the same key proccessShot passes to
            // PlayerTrailsManager.Shoot.
            PlayerTrailsManager.instance.addPlayerTrail( m_weaponItemID, m_currentParams.m_trailObject );
        }

        resetTimeToRefillAmmo();
    }

    private void enableLaunchPathRenderer(bool enable) 
    {
        // Does nothing for weapons that never built a path renderer.
        if (m_launchPathRenderer == null)
            return;

        m_launchPathRenderer.renderer.enabled = enable;
        if (enable)
        {
            // Width is reset on each enable because the straight-line branch of updateLaunchPath
            // overwrites it with 0.3.
            m_launchPathRenderer.SetWidth(m_currentParams.m_launchPathStartWidth, m_currentParams.m_launchPathEndWidth);
        }
    }

    protected virtual void onStart()
    {
        // A scene-wide lookup done once; when no emitter exists, DoShot skips shell ejection.
        m_bulletShellsEmitter = FindObjectOfType(typeof(BulletShellsEmitter)) as BulletShellsEmitter;
    }

    /// <summary>
    /// Returns false when there is no secondary weapon or when the secondary weapon's own DoShot
    /// refuses.
    /// </summary>
    public bool DoSecondaryShot()
    {
        if (m_secondaryWeapon)
        {
            return m_secondaryWeapon.DoShot();
        }
        return false;
    }

    /// <summary>
    /// Returns true when a shot went out, and false while on cooldown or when total ammo is empty
    /// (in that case it plays the reload sound and shows the no-ammo message).
    /// </summary>
    public bool DoShot()
    {
        HUD_ControlsEventsHandling hud = HUD_ControlsEventsHandling.Instance;

        if (m_timeToNextShot > 0.0f)
        {
            return false;
        }

        // The cooldown is set before the ammo check, so a dry fire also blocks the trigger for one
        // shot duration.
        m_timeToNextShot = m_currentParams.m_shotDuration;

        // The check uses total ammo, not the clip; the clip limits the number of pellets below.
        if ( m_currentParams.m_bulletsCount <= 0 && !m_currentParams.m_hasInfiniteAmmo && !GameplayManager.m_Instance.hasInfiniteAmmo )
        {
            DisplayMessageNoAmmo();
            PlayWeaponSound( m_currentParams.m_reloadSound );
            return false;
        }

        PlayWeaponSound( m_currentParams.m_shootSound);

        PlayShotAnimation();
        
        // Pellets per trigger pull are capped by the rounds in the clip: a shot count of 8 with 3
        // rounds loaded fires 3. With infinite ammo, the full count fires and nothing is
        // decremented.
        int limitedShotCount = Mathf.Min(m_currentParams.m_shotCount, m_bullets);

        if ( m_currentParams.m_hasInfiniteAmmo || GameplayManager.m_Instance.hasInfiniteAmmo)
        {
            limitedShotCount = m_currentParams.m_shotCount;
        }

        // The flag was decided after the previous shot or kept set by a crit window, so this sound
        // marks the current shot as a crit.
        if (m_isCritForNextShot)
        {
            AudioManager.Play(PlayerBehaviour.Data.SoundCritHit);
        }

        for ( int i = 0; i < limitedShotCount; ++i )
        {
            if ( !m_currentParams.m_hasInfiniteAmmo && !GameplayManager.m_Instance.hasInfiniteAmmo )
            {
                --m_bullets;
            }
            
            if (m_bulletShellsEmitter)
            {
                m_bulletShellsEmitter.Shoot();
            }

            // Each pellet aims at the crosshair plus a uniform random offset of up to wanderValue
            // pixels on each axis: a coefficient of 0.05 on a 720-pixel-high screen gives up to 18
            // pixels.
            Vector3 pos = hud.CrosshairScreenPos();
            float wanderValue = m_wanderCurrentCoef * Screen.height / 2;
            pos.x += Random.Range(-wanderValue, wanderValue);
            pos.y += Random.Range(-wanderValue, wanderValue);

            proccessShot( pos );

            if (!m_currentParams.m_hasInfiniteAmmo && !GameplayManager.m_Instance.hasInfiniteAmmo)
                --m_currentParams.m_bulletsCount;
        }

        // Spread widens once after the whole burst, not once per pellet.
        incWanderCoef(m_currentParams.m_wanderIncreasingStep);

        // The muzzle flash is skipped when scoped with a weapon that hides the player in scope; it
        // also requires the global muzzle-flash setting.
        if (!IsScopeMode || !m_currentParams.m_hidePlayerInScope)
        {
            if (m_muzzleFlash != null && GameplayManager.m_Instance.m_showMuzzleFlashForPlayer)
            {
                m_muzzleFlash.Flash();
            }
        }

		hud.SetCrosshairShootQuake();

        // Once total ammo runs out, the no-ammo message shows and PlayerBehaviour takes the weapon
        // out of scope.
        if (m_currentParams.m_bulletsCount <= 0 && !m_currentParams.m_hasInfiniteAmmo && !GameplayManager.m_Instance.hasInfiniteAmmo)
        {
            DisplayMessageNoAmmo();
            if (IsScopeMode)
            {
                PlayerBehaviour.m_Instance.switchScope();
            }
        }

        // A new crit roll happens only when no crit window is running; during a window, onUpdate
        // keeps the flag set.
        if (m_critsTimeRemain <= 0.0f)
        {
            m_isCritForNextShot = false;
            // Reaching the multikill threshold grants a timed crit window, whatever the weapon's
            // crit type.
            if (SessionData.instance.Multikill >= Config.commonSettings.m_critMultikills)
            {
                m_critsTimeRemain = Config.commonSettings.m_critMultikillsTime;
                m_isCritForNextShot = true;
            }
            else
            {
                // Product of the weapon, config and gameplay multipliers, capped at 1 and then
                // raised to the gameplay minimum: 0.1 × 1.5 × 2 gives 0.3, and with a minimum of
                // 0.5 it becomes 0.5.
                float critsProbMultiplier = m_currentParams.m_critProbability * Config.commonSettings.m_critsProbMultiplier * GameplayManager.m_Instance.critsProbMultiplier;
                if (critsProbMultiplier - 1.0f > 0.00001f)
                {
                    critsProbMultiplier = 1.0f;
                }
                critsProbMultiplier = Mathf.Max(critsProbMultiplier, GameplayManager.m_Instance.critsMinProbability);

                // ONE_SHOT rolls for the next shot only and leaves the timer at zero, so the next
                // DoShot rolls again; CRIT_TIME opens a window of m_critTimeLength seconds on
                // success.
                if (m_currentParams.m_critType == WeaponParameters.ECritType.ONE_SHOT)
                {
                    m_isCritForNextShot = Random.Range(0.0f, 1.0f) <= critsProbMultiplier;
                }
                else if (m_currentParams.m_critType == WeaponParameters.ECritType.CRIT_TIME)
                {
                    if (Random.Range(0.0f, 1.0f) <= critsProbMultiplier)
                    {
                        m_critsTimeRemain = m_currentParams.m_critTimeLength;

                        m_isCritForNextShot = true;
                    }
                }
            }
        }

        return true;
    }


    private void DisplayMessageNoAmmo()
    {
        // Queues the no-ammo notice, then a hint with a 3.0 second argument in the medium-priority
        // message color.
        HUD_MessageManager.Instance.AddMessage(TextManager.getString("gameplay_no_ammo"), 2);
        HUD_MessageManager.Instance.AddMessage(TextManager.getString("gameplay_goto_ammo_box"), 1, 3.0f, false, HUD_MessageManager.MESSAGE_COLOR_MEDIUM_PRIORITY);
    }

    /// <summary>
    /// Civilians and spies count as non-targets for homing when m_selfGuidedIgnoreCivilians is set.
    /// </summary>
    private bool isEnemyCivilianForSelfGuided(EnemyTypeData type)
    {
        return type.m_threatStatus == EnemyTypeData.ThreatStatusType.Civilian ||
               type.m_threatStatus == EnemyTypeData.ThreatStatusType.Spy;
    }


    private float getCritMultiplier()
    {
        return m_currentParams.m_critDamageMultiplier;
    }

    /// <summary>
    /// Fires one pellet at a screen position. LTS weapons hand off to WeaponLTSManager, and
    /// launchers spawn a projectile aimed through that point. Every other weapon is hitscan,
    /// optionally homing, and ends by sending onHit and drawing a trail.
    /// </summary>
    protected virtual void proccessShot(Vector3 screenPos)
    {
        if (m_currentParams.m_weaponType == WeaponParameters.WeaponType.LTS)
        {
            WeaponLTSManager.Instance.shoot();
        }
        else if (m_currentParams.m_weaponType == WeaponParameters.WeaponType.Launcher)
        {
            if (m_currentParams.m_projectile)
            {
                int projectilesLayerIndex = LayerMask.NameToLayer("Projectiles");

                // The launch dummy is pointed along the camera ray through the spread-offset
                // screen point, then tilted by m_launchAngleDelta; updateLaunchPath does the same,
                // so the preview matches the real launch.
                Ray ray = Camera.mainCamera.ScreenPointToRay(screenPos);
                m_projectileLaunchPosition.rotation = Quaternion.LookRotation(ray.direction);
                m_projectileLaunchPosition.Rotate(m_currentParams.m_launchAngleDelta);

                Projectile projectilePrefab = m_currentParams.m_projectile;
                switch (SystemInfo.graphicsDeviceName)
                {
                    case "PowerVR SGX 543":
                    case "PowerVR SGX 540":
                    case "Mali-400 MP":
                    case "Adreno 205":
                    case "Adreno (TM) 220":
                    case "Adreno 220":
                    case "ULP GeForce":
                    case "NVIDIA Tegra":
                        break;
                    default:
                        if (m_currentParams.m_lowendProjectile != null)
                        {
                            projectilePrefab = m_currentParams.m_lowendProjectile;
                        }
                        break;
                }

                Projectile projectile = (Projectile)Instantiate(projectilePrefab, m_projectileLaunchPosition.position, m_projectileLaunchPosition.rotation);
                // Projectiles carry the base damage with crit scaling but no range falloff;
                // getDamage is not used here.
                projectile.m_damage = m_currentParams.m_damage1;
                if (m_isCritForNextShot)
                {
                    projectile.m_damage *= getCritMultiplier();
                }
                projectile.m_isCrit = m_isCritForNextShot;
                projectile.m_explosionSoundPrefab = m_currentParams.m_explosionSoundPrefab;
                Rigidbody rigidBody = projectile.rigidbody;
                // Projectiles go on their own layer, and collisions within that layer are turned
                // off, so projectiles pass through each other; the weapon's own collider, if it
                // has one, is ignored as well.
                rigidBody.gameObject.layer = projectilesLayerIndex;
                Physics.IgnoreLayerCollision(projectilesLayerIndex, projectilesLayerIndex, true);
                if (collider)
                {
                    Physics.IgnoreCollision(rigidBody.collider, collider);
                }
                // The launch speed is applied along the dummy's forward axis, converted to world
                // space.
                rigidBody.velocity = m_projectileLaunchPosition.TransformDirection(new Vector3(0, 0, m_currentParams.m_projectileInitialSpeed));
            }
        }
        else
        {

            Ray ray = Camera.mainCamera.ScreenPointToRay(screenPos);

            // Hitscan hits every layer except Player. m_ignoreCollisions narrows the mask to the
            // Enemy layer only, and the Civilian layer is added back unless homing ignores
            // civilians.
            int layerMask = ~m_playerLayerMask;
            if (m_currentParams.m_ignoreCollisions)
            {
                layerMask = 1 << LayerMask.NameToLayer("Enemy");
            }
            if (!m_currentParams.m_selfGuidedIgnoreCivilians)
            {
                layerMask |= 1 << (LayerMask.NameToLayer("Civilian") & 0x1f);
            }

            

            // Cleared only when a homing shot delivers its damage directly, which skips the
            // raycast below.
            bool shouldDefaultTrail = true;
            if (m_currentParams.m_isSelfGuided)
            {
                List<EnemyInstance> aliveEnemies = EnemiesManager.Instance.ActiveEnemies;

                if (aliveEnemies.Count > 0)
                {
                    bool isHit = false;
                    Vector3 enemyHitPos = Vector3.zero;
                    Vector3 screenCoordinate = Vector3.zero;
                    // The first candidate inside the radius is taken whatever this starting value
                    // is, through the !isHit test.
                    float minSqrDist = 1000000.0f;
                    float screenRadius = m_currentParams.m_selfGuidedScreenRadius;
                    float squaredScreenRadius = screenRadius * screenRadius;
                    EnemyInstance target = null;

                    foreach (EnemyInstance inst in aliveEnemies)
                    {
                        // Skips dead enemies, and also civilians and spies when they are to be
                        // ignored.
                        if (inst.IsDead() || (m_currentParams.m_selfGuidedIgnoreCivilians && isEnemyCivilianForSelfGuided(inst.GetEnemyType())))
                        {
                            // Do Nothing
                        }
                        else
                        {
                            // The aim point is the model center raised 0.5 units, or the head
                            // collider when head targeting is on; enemies without EnemyModelHuman
                            // are skipped.
                            Vector3 enemyPoint = inst.GetComponent<EnemyModel>().Center() + new Vector3(0, 0.5f, 0);
                            EnemyModelHuman currentModel = inst.GetComponent<EnemyModelHuman>();
                            if (currentModel == null)
                            {
                                continue;
                            }

                            if (m_currentParams.m_isSeflGuidedTargetedToHead)
                            {
                                enemyPoint = currentModel.HeadCollider.transform.position;
                            }

                            Vector3 enemyScreenCoordinate = Camera.main.WorldToScreenPoint(enemyPoint);
                            float xDiff = enemyScreenCoordinate.x - screenPos.x;
                            float yDiff = enemyScreenCoordinate.y - screenPos.y;

                            // A candidate must project within m_selfGuidedScreenRadius pixels of
                            // the shot point: with radius 50, an enemy 30 px right and 30 px up
                            // passes because 1800 <= 2500.
                            if (xDiff * xDiff + yDiff * yDiff <= squaredScreenRadius)
                            {
                                Vector3 dummyPos = m_muzzleFlashDummyTransform.position;
                                float d = (enemyPoint - dummyPos).sqrMagnitude;
                                // The first candidate wins outright. A later one replaces it only
                                // if it is no farther from the muzzle and a roll below
                                // m_selfGuidedRandom passes, so 0 keeps the first in list order
                                // and 1 nearly always picks the nearest.
                                if (!isHit || (d <= minSqrDist && Random.Range(0.0f, 1.0f) < m_currentParams.m_selfGuidedRandom))
                                {
                                    minSqrDist = d;
                                    enemyHitPos = enemyPoint;
                                    screenCoordinate = enemyScreenCoordinate;
                                    target = inst;
                                    isHit = true;
                                }
                            }
                        }
                    }

                    if (isHit)
                    {
                        // Draws the homing trail from the muzzle to the chosen enemy point, with
                        // an extra point 10 units along the dummy's right axis.
                        BulletTrailsManager.Instance.Shoot(BulletTrailsManager.ETrailType.TRAIL_SELF_GUIDED, m_muzzleFlashDummyTransform.position, m_muzzleFlashDummyTransform.position + m_muzzleFlashDummyTransform.right * 10, enemyHitPos);

                        // Re-aims the ray at the target's screen point, so the raycast below and
                        // the player trail head toward it.
                        ray = Camera.mainCamera.ScreenPointToRay(screenCoordinate);
                        if (m_currentParams.m_ignoreCollisions)
                        {
                            shouldDefaultTrail = false;

                            // Falloff here uses the squared world distance from the muzzle dummy
                            // to the target point, not a ray distance.
                            float curDamage = getDamage(minSqrDist);
                            if (curDamage > 0.0f && target != null)
                            {
	                            Collider col = null;
                            	EnemyModelHuman model = target.GetComponent<EnemyModelHuman>();
								if (model != null)
								{
									if (m_currentParams.m_isSeflGuidedTargetedToHead)
									{
										col = model.HeadCollider;
									}
									else
									{
										col = model.BodyCollider;
									}
								}

                                if (col != null)
                                {
	                                col.SendMessage("onHit",
	                                      HitParametersObject.create(m_hit,
	                                                                 enemyHitPos,
	                                                                 curDamage,
	                                                                 m_isCritForNextShot,
	                                                                 m_currentParams),
	                                      SendMessageOptions.DontRequireReceiver);
                                }
                            }
                        }
                    }
                }
            }

            // Falloff uses the squared hit distance; the struck collider's onHit receiver gets the
            // ray origin, the damage and the crit flag.
            if (shouldDefaultTrail && Physics.Raycast(ray, out m_hit, Mathf.Infinity, layerMask))
            {
                float curDamage = getDamage(m_hit.distance * m_hit.distance);

                if (curDamage > 0.0f)
                {
					m_hit.collider.SendMessage("onHit",  HitParametersObject.create(m_hit,
					                                                                ray.origin,
					                                                                curDamage,
					                                                                m_isCritForNextShot,
					                                                                m_currentParams),
					SendMessageOptions.DontRequireReceiver);
                }
            }

            // The player trail runs from the muzzle toward a point 1000 units along the ray,
            // whether or not anything was hit.
            PlayerTrailsManager.instance.Shoot(m_weaponItemID, m_muzzleFlashDummyTransform.position, ray.origin + ray.direction * 1000);

            // Notifies any component on this GameObject that has a Shoot method.
            gameObject.SendMessage("Shoot", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Gives full m_damage1 up to range 1, m_damage2 beyond range 2, and a blend between them that
    /// is linear in squared distance. For ranges 10 and 30 (100 and 900 squared), damages 50 and
    /// 20, and a distance of 20: a = (400 − 100) / 800 = 0.375, so damage is 50 − 30 × 0.375 =
    /// 38.75. The crit multiplier is applied last.
    /// </summary>
    private float getDamage(float sqrDist)
    {
        float curDamage = m_currentParams.m_damage1;
        if (sqrDist > m_effectiveRange1Sqr && sqrDist <= m_effectiveRange2Sqr)
        {
            float a = 0.0f;
            // Equal ranges leave a at zero, avoiding a division by zero.
            if (m_effectiveRange1Sqr != m_effectiveRange2Sqr)
            {
                a = (sqrDist - m_effectiveRange1Sqr) / (m_effectiveRange2Sqr - m_effectiveRange1Sqr);
            }
            curDamage = m_currentParams.m_damage1 + (m_currentParams.m_damage2 - m_currentParams.m_damage1) * a;
        }
        else if (sqrDist > m_effectiveRange2Sqr)
        {
            curDamage = m_currentParams.m_damage2;
        }
        if (m_isCritForNextShot)
        {
            curDamage *= getCritMultiplier();
        }
        return curDamage;
    }

    /// <summary>
    /// Per-frame launcher preview: decides visibility, aims the launch dummy at the crosshair and
    /// rebuilds the line as a ballistic arc or a straight segment.
    /// </summary>
    void updateLaunchPath()
    {
        if (HUD_ControlsEventsHandling.Instance == null) return;

        if (m_launchPathRenderer && m_launchPathRenderer.renderer)
        {
            Vector3 screenPos = HUD_ControlsEventsHandling.Instance.CrosshairScreenPos();

            // The renderer is shown every frame it is always shown or the weapon is shooting, then
            // hidden again for cover, running, reload, or the end of a round. As a result,
            // visibility is recomputed each frame.
            enableLaunchPathRenderer(m_alwaysShowLaunchPath || m_isShooting);

            // Cover, running, reloading, win and lose states hide the preview even while shooting.
            if (PlayerBehaviour.m_Instance.IsInCover() ||
                PlayerBehaviour.m_Instance.IsRunning() ||
                PlayerBehaviour.m_Instance.IsReloading() ||
                PlayerBehaviour.m_Instance.IsWin() ||
                PlayerBehaviour.m_Instance.IsLose())
            {
                enableLaunchPathRenderer(false);
            }

            if (m_launchPathRenderer.renderer.enabled)
            {
                Ray ray = Camera.mainCamera.ScreenPointToRay(screenPos);
                m_projectileLaunchPosition.rotation = Quaternion.LookRotation(ray.direction);
                m_projectileLaunchPosition.Rotate(m_currentParams.m_launchAngleDelta);


                // SPLINE draws a ballistic arc; any other type draws a straight 105-unit line,
                // from 5 units behind the launch point to 100 units ahead.
                if (m_currentParams.m_launchPathType == WeaponParameters.LaunchPathType.SPLINE)
                {
                    // Elevation above horizontal in degrees: a forward direction 60° from up gives
                    // 30, and then launchAngleDelta.x is subtracted.
                    float projectAngle = Vector3.Angle(Vector3.up, m_projectileLaunchPosition.forward);
                    projectAngle = 90 - projectAngle - m_currentParams.m_launchAngleDelta.x;

                    CreateGrenadePathCurve(m_projectileLaunchPosition, m_currentParams.m_projectileInitialSpeed, projectAngle);

                    // The vertex count follows the number of points the curve produced.
                    m_launchPathRenderer.SetVertexCount(s_curvePointsCount);
                    for (int i = 0; i < s_curvePointsCount; ++i)
                    {
                        m_launchPathRenderer.SetPosition(i, s_curvePoints[i]);
                    }
                }
                else
                {
                    m_launchPathRenderer.SetVertexCount(2);
                    m_launchPathRenderer.SetWidth(0.3f, 0.3f);
                    m_launchPathRenderer.SetPosition(0, m_projectileLaunchPosition.position - m_projectileLaunchPosition.forward * 5);
                    m_launchPathRenderer.SetPosition(1, m_projectileLaunchPosition.position + m_projectileLaunchPosition.forward * 100);
                }
            }
        }
    }

    /// <summary>
    /// Samples the drag-free projectile arc y = tan(θ)·z − g·z² / (2v²cos²θ) every 0.5 units of
    /// horizontal distance z. Each point is rotated by the transform's pitch and yaw combined with
    /// an extra x rotation by the angle, offset by the transform position, and stored in
    /// s_curvePoints. Example: v = 10 and θ = 45° give c ≈ 0.0981, so at z = 5 the local height is
    /// 5 − 2.45 ≈ 2.55.
    /// </summary>
    public static void CreateGrenadePathCurve(Transform transform, float velocity, float angle)
    {
        float a = Mathf.Tan(angle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        float b = a;
        float c = 9.81f / (2 * velocity * velocity * cos * cos);

        float x = 0.0f;
        float y = Mathf.Infinity; // should set y > 0.0f for start loop
        float z = 0.0f;

        Vector3 curPoint = new Vector3(x, y, z);

        Quaternion launchAnglesQuanternion = Quaternion.identity;
        Quaternion objectQuaternion = Quaternion.identity;

        launchAnglesQuanternion.eulerAngles = new Vector3(angle, 0, 0);
        objectQuaternion.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);

        Quaternion resultRotation = objectQuaternion * launchAnglesQuanternion;

        s_curvePointsCount = 0;
        // The test reads the previous point after rotation and offset, so the loop ends on world
        // height, and the last point stored is the first one at or below y = 0.
        while (curPoint.y > 0.0f)
        {

            y = b * z - c * z * z;
            curPoint.x = x;
            curPoint.y = y;
            curPoint.z = z;

            curPoint = resultRotation * curPoint + transform.position;

            // The first two samples, z = 0 and z = 0.5, are not stored.
            if (z > 0.5f)    // collider radius = 0.25f
            {
                s_curvePoints[s_curvePointsCount++] = curPoint;

                if (s_curvePointsCount >= MAX_TRAJECTORY_POINTS_COUNT)
                {
                    Debug.LogWarning("Trajectory points count exceeds max value");
                    break;
                }
            }
            z += 0.5f;
        }
    }

    /// <summary>
    /// Turns off the LineRenderer component itself; updateLaunchPath toggles renderer.enabled, a
    /// separate flag, and ReloadFinish turns the component back on.
    /// </summary>
    public void ReloadStart()
    {
        if (m_launchPathRenderer)
        {
            m_launchPathRenderer.enabled = false;
        }

        PlayWeaponSound( m_currentParams.m_reloadSound);
    }

    public void ReloadFinish()
    {
        if (m_launchPathRenderer)
        {
            m_launchPathRenderer.enabled = true;
        }
        // The clip refills from the total, which already includes the clip: a total of 12 with a
        // clip size of 30 loads 12, and a total of 75 loads 30.
        if ( m_currentParams.m_bulletsCount < m_currentParams.m_clipSize )
        {
            m_bullets = m_currentParams.m_bulletsCount;
        }
        else
        {
            m_bullets = m_currentParams.m_clipSize;
        }
    }

    public bool NotShooting()
    {
        return m_timeToNextShot <= 0.0f;
    }
    /// <summary>
    /// Returns false only when the clip is empty while total ammo remains, the case where a reload
    /// helps; an empty clip with no ammo at all returns true.
    /// </summary>
    public bool HaveBulletsInClip()
    {
        if (m_currentParams.m_hasInfiniteAmmo || GameplayManager.m_Instance.hasInfiniteAmmo)
        {
            return true;
        }

        return m_bullets > 0 || m_currentParams.m_bulletsCount <= 0;
    }

    public bool HaveFullClip()
    {
        return m_bullets == m_currentParams.m_clipSize;
    }

    public int GetClipSize()
    {
        return m_currentParams.m_clipSize;
    }
    public int GetBullets() 
    {
        return m_bullets; 
    }

    public void SetBullets(int bullets) 
    {
        m_bullets = bullets; 
    }

    /// <summary>
    /// Sets total ammo and clamps the clip to it: 12 gives a clip of 12, and 75 gives a full
    /// 30-round clip.
    /// </summary>
    public void SetBulletsTotal(int bullets) 
    {
        if ( bullets > m_currentParams.m_clipSize)
        {
            m_bullets = m_currentParams.m_clipSize;
        }
        else
        {
            m_bullets = bullets;
        }
        m_currentParams.m_bulletsCount = bullets; 
    }

    public int clipCount
    {
        get 
        {
            // Spare clips beyond the loaded one, rounded up: a total of 75 with 15 rounds in a
            // 30-round clip gives ceil(60/30) = 2, and 61 spare rounds would give 3.
            return Mathf.CeilToInt((float)(m_currentParams.m_bulletsCount - m_bullets) / (float)(m_currentParams.m_clipSize));
        }
    }

    public int clipCountTotal
    {
        get
        {
            // Adds one for a clip that is partly or fully loaded: the example above gives 2 +
            // ceil(15/30) = 3, and an empty clip adds 0.
            return clipCount + Mathf.CeilToInt((float)(m_bullets) / (float)(m_currentParams.m_clipSize));
        }
    }

    public void switchScope()
    {
		//  Reset wander
		m_timeBeforeResetWander = 0.0f;		
		m_wanderCurrentTime = 0.0f;
		m_wanderAnimTime = 0.0f;
		

        m_isScopeMode = !m_isScopeMode;
        PlayWeaponSound((m_isScopeMode) ? m_currentParams.m_scopeOnSound : m_currentParams.m_scopeOffSound);
       
		// Spread jumps straight to the new mode's minimum; nothing animates because the result and
		// the current value match.
		m_wanderCurrentCoef = m_isScopeMode ? m_currentParams.m_aimingWanderCoefMin : m_currentParams.m_wanderCoefMin;
		m_wanderResultCoef = m_wanderCurrentCoef;
			
        // The FOV change is a relative delta: fov 60 and aiming fov 30 add −30 on entering scope
        // and +30 on leaving it.
        float difference = m_currentParams.m_aimingFov - m_currentParams.m_fov;
        if (!m_isScopeMode) difference *= -1;
        applyState(difference);
    }

    public HUD_Crosshair CurrentCrosshairPrefab
    {
        get
        {
            if (m_isScopeMode)
                return getCurrentParams.m_scopeCrosshair;
            else
                return getCurrentParams.m_Crosshair;
        }
    }

    public float GetFOV()
    {
        return m_isScopeMode ? m_currentParams.m_aimingFov : m_currentParams.m_fov;
    }

    public void applyState(float fovDifference)
    {
        CameraController.Instance.AddFOV(fovDifference);
        CameraController.Instance.SetShift(Vector3.zero);
    }

    void Update()
    {
        onUpdate();
    }

    public bool NeedToRefill()
    {
        return (clipCountTotal < m_currentParams.clipCountMax);
    }

    /// <summary>
    /// Adds Time.deltaTime on each call, so progress advances only in frames where it is called;
    /// the progress fraction goes out through the ref parameter.
    /// </summary>
    public bool RefillAmmoFromPlayerPosition(ref float refillAmmoProgress)
    {
        if ( clipCountTotal < m_currentParams.clipCountMax )
        {
            m_timeToRefillAmmo += Time.deltaTime;

            // At most one clip is granted per call: with refillOneAmmoTime at 2 s and 2.5 s
            // accumulated, one clip's worth of rounds is added, 0.5 s carries over, and progress
            // becomes 0.25.
            if (m_timeToRefillAmmo >= m_currentParams.m_refillOneAmmoTime)
            {
                m_currentParams.m_bulletsCount += m_currentParams.m_clipSize;
                m_timeToRefillAmmo -= m_currentParams.m_refillOneAmmoTime;
                // A clip that was empty, with ammo now available, triggers a reload in cover or
                // standing, but only for the player's current weapon and not while a reload is
                // already running.
                if (!HaveBulletsInClip())
                {
                    if (!PlayerBehaviour.m_Instance.IsReloading())
                    {
                        if (PlayerBehaviour.m_Instance.getCurrentWeapon() == this)
                        {
                            if (PlayerBehaviour.m_Instance.IsSittingInCover())
                            {
                                PlayerBehaviour.m_Instance.DoReloadCover();
                            }
                            else
                            {
                                PlayerBehaviour.m_Instance.DoReload();
                            }
                        }
                    }
                }
                GameStatistics.addValue("clips_refilled");
            }

            refillAmmoProgress = m_timeToRefillAmmo / m_currentParams.m_refillOneAmmoTime;

            return true;
        }
        else
        {
            // At the cap the timer is cleared, so a later refill starts from zero progress.
            resetTimeToRefillAmmo();
            return false;
        }

    }

    private int calcBulletsCap()
    {
        return m_currentParams.m_maxBulletsCount - m_currentParams.m_clipSize + m_bullets;
    }

    /// <summary>
    /// Moves the spread target by value, clamped to the current mode's range. It then restarts the
    /// lerp from the current coefficient and arms the decay countdown.
    /// </summary>
    public void incWanderCoef(float value)
    {
        // Tiny steps are ignored, including the decay call when the coefficient is already about
        // zero.
        if (Mathf.Abs(value) < 0.0001f)
        {
            return;
        }

        m_wanderLastCoef = m_wanderCurrentCoef;
        m_wanderResultCoef = m_wanderCurrentCoef + value;

		float wanderCoefMin = m_isScopeMode ? m_currentParams.m_aimingWanderCoefMin : m_currentParams.m_wanderCoefMin; 
		float wanderCoefMax = m_isScopeMode ? m_currentParams.m_aimingWanderCoefMax : m_currentParams.m_wanderCoefMax;

		if (m_wanderResultCoef < wanderCoefMin)
        {
			m_wanderResultCoef = wanderCoefMin;
        }
		else if (m_wanderResultCoef > wanderCoefMax)
        {
			m_wanderResultCoef = wanderCoefMax;
        }

		// Only a real change restarts the animation. Rises take m_wanderIncTime; drops take
		// m_wanderDecreaseFullTime scaled by the drop's share of the range, so with a 1 s full
		// time and a 0–0.2 range, a drop from 0.1 to 0 takes 0.5 s.
		if (Mathf.Abs(m_wanderLastCoef - m_wanderResultCoef) > 0.0001f)
        {
            m_wanderCurrentTime = 0.0f;
            // Animation time
            if (m_wanderCurrentCoef < m_wanderResultCoef)
            {
                m_wanderAnimTime = m_wanderIncTime;
            }
            else
            {
				m_wanderAnimTime = m_currentParams.m_wanderDecreaseFullTime * (m_wanderCurrentCoef - m_wanderResultCoef) / (wanderCoefMax - wanderCoefMin);
            }
        }
		
        // A target above the minimum arms the decay countdown for the hold time plus the animation
        // time.
        if (Mathf.Abs(m_wanderResultCoef - wanderCoefMin) > 0.0001f)
        {
            m_timeBeforeResetWander = m_currentParams.m_wanderTimeBeforeReset + m_wanderAnimTime;
        }
    }

    protected virtual void onUpdate()
    {
        // The cooldown keeps counting down below zero; DoShot and NotShooting only test its sign.
        m_timeToNextShot -= Time.deltaTime;
        
        // wander
        {
            if (m_timeBeforeResetWander > 0.0001f)
            {
                m_timeBeforeResetWander -= Time.deltaTime;
                if (m_timeBeforeResetWander <= 0.0f)
                {
                    // A step of minus the whole coefficient drives the target to 0, which the
                    // clamp raises to the mode minimum.
                    incWanderCoef(-m_wanderCurrentCoef);
                }
            }

            //  Wander incrementation time
            if (m_wanderCurrentTime < m_wanderAnimTime)
            {
                m_wanderCurrentTime += Time.deltaTime;
                // Lerps from the coefficient at the last change toward the target by the elapsed
                // fraction; the final step snaps to the exact target.
                m_wanderCurrentCoef = Mathf.Lerp(m_wanderLastCoef, m_wanderResultCoef, m_wanderCurrentTime / m_wanderAnimTime);
                if (m_wanderCurrentTime >= m_wanderAnimTime)
                {
                    m_wanderCurrentTime = m_wanderAnimTime;
                    m_wanderCurrentCoef = m_wanderResultCoef;
                }
            }
        }

        switch (m_currentParams.m_weaponType)
        {
            case WeaponParameters.WeaponType.Launcher:
                {
                    if (PlayerBehaviour.m_Instance != null)
                    {
                        updateLaunchPath();
                    }

                    break;
                }
        }

        // While a window runs, the flag stays set every frame; when it expires the flag is
        // cleared, so the next DoShot rolls again.
        if (m_critsTimeRemain > 0.0f)
        {
            m_critsTimeRemain -= Time.deltaTime;
            if (m_critsTimeRemain > 0.0f)
            {
                m_isCritForNextShot = true;
            }
            else
            {
                m_isCritForNextShot = false;
            }
        }
    }

	public void SetVisible(bool visible)
	{
		// Covers every child renderer, including the model, the preview line and the muzzle flash
		// object; the flash also gets its own SetVisible when muzzle flashes are enabled.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.enabled = visible;
		}

		if (m_muzzleFlash != null && GameplayManager.m_Instance.m_showMuzzleFlashForPlayer)
		{
			m_muzzleFlash.SetVisible(visible);
		}
	}

	private Animation m_modelAnimation;
	/// <summary>
	/// Plays only when the model's Animation has a state named "shot".
	/// </summary>
	private void PlayShotAnimation()
	{
        if (m_modelAnimation["shot"] != null)
        {
            m_modelAnimation.Play("shot");
        }
	}

	/// <summary>
	/// Null clips are skipped, so sounds left unset in the params stay silent.
	/// </summary>
	private static void PlayWeaponSound(AudioClip clip)
	{
		if (clip)
		{
			AudioManager.Play( clip );
		}
	}
}
