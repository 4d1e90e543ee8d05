/*
 * Drives a helicopter enemy as a per-frame state machine. Flying waits out the idle time. Shooting
 * sweeps bursts of gunfire across the player along a random line, and Reloading refills the burst.
 * LaunchRocket waits a random delay and sends a rocket along a three-node spline, after which the
 * cycle returns to Flying. OnInstantiate caches the player, target bone and layer masks, and
 * OnSpawn loads stats from the enemy type; both must run before Start, which reads the idle time.
 * OnHit applies damage and, on death, records statistics and arcade score before DoDeath.
 */
using System;
using UnityEngine;

public class EnemyBehaviourHelicopter : EnemyBehaviour, IEnemyTarget
{
    /// <summary>
    /// Update has branches only for Flying, Shooting, Reloading and LaunchRocket, so Dying and
    /// FlyingAway leave the helicopter inactive. Dead is true only for Dying, so a helicopter that
    /// is FlyingAway still counts as alive.
    /// </summary>
    private enum State
    {
        Flying,
        FlyingAway,
        Shooting,
        LaunchRocket,
        Reloading,
        Dying
    }
    
    /// <summary>
    /// Number of nodes in the rocket path: the launch point, a sideways-bowed midpoint and the
    /// ground target.
    /// </summary>
    const int splinePoints = 3;
    
    /// <summary>
    /// Player position sampled during the last m_missileThreatTime seconds of a shooting phase, and
    /// the point the rocket aims at. It is never cleared, and zero means nothing has been recorded
    /// yet.
    /// </summary>
    Vector3 m_oldPlayerPosition = Vector3.zero;
    
    /// <summary>
    /// Despite the names, this range in seconds sets the random delay that StartLaunchRocket waits
    /// before a rocket launch.
    /// </summary>
    float m_timeBetweenShootMin = 0.5f;
    float m_timeBetweenShootMax = 1.0f;
    
    /// <summary>
    /// Ends of the line the aim sweeps along during a burst, as offsets from the player position.
    /// m_shootingCurPos holds the offset used by the latest shot.
    /// </summary>
    Vector3 m_shootingStartPos = Vector3.zero;
    Vector3 m_shootingEndPos = Vector3.zero;
    Vector3 m_shootingCurPos = Vector3.zero;
    /// <summary>
    /// Random scale picked per shooting phase in StartShooting: x sets the sweep half-width and its
    /// side, and y sets the vertical tilt. The Min and Max fields bound each component.
    /// </summary>
    Vector2 m_shootingDelta = Vector2.zero;
    Vector2 m_shootingDeltaMin = new Vector2(0.2f, 0.4f);
    Vector2 m_shootingDeltaMax = new Vector2(0.3f, 1.0f);
    /// <summary>
    /// Bounds of the vertical jitter added to each single shot, which is also given a random sign.
    /// </summary>
    Vector2 m_shootingDeltaY = new Vector2(0.1f, 0.2f);
    
    /// <summary>
    /// Current and starting health. GetHealthPercentage divides them, and m_health can drop below
    /// zero when a hit overshoots.
    /// </summary>
    float m_health;
    float m_healthTotal;
    EnemyTypeDataHelicopter m_enemyType;
    EnemyModelHelicopter m_enemyModelHelicopter;
    
    float m_timeBeforeBurst;
    float m_timeBeforeShot;

    Transform m_playerTransform;
    Transform m_playerTargetTransform;
    
    /// <summary>
    /// Single-bit layer masks are built in OnInstantiate for raycasts. The plain layer numbers are
    /// kept so they can be compared against a hit collider's layer.
    /// </summary>
    int m_collisionGeometryMask;
    int m_playerLayer;
    int m_playerLayerMask;
    int m_splashesLayer;
    int m_splashesLayerMask;
    
    /// <summary>
    /// One hit-parameter object is reused for every gun shot. DoShoot overwrites its weapon, damage
    /// and hit fields before passing it on, so receivers see the same instance each time.
    /// </summary>
    HitParametersObject m_hitParams;
    
    // Shooting
    float m_gunShootingTime;
    
    // Missile
    float m_timeToRocketLaunch;
    
    // Shooting
    float m_timeBetweenShots;
    /// <summary>
    /// Countdown used in Flying. DoFlying sets it to the type's idle time, and StartShooting runs
    /// when it reaches zero.
    /// </summary>
    float m_timeToNextShot;

    // Shots counting
    int m_shotsCount;
    /// <summary>
    /// Shots remaining in the current burst, refilled to m_shotsCount by OnSpawn and by Reloading.
    /// </summary>
    int m_shotsLeft;

    // Missile
    GameObject m_launchedRocket;
    
    /// <summary>
    /// Spline nodes created once in Start and repositioned for each rocket, so every launch shares
    /// the same node objects.
    /// </summary>
    GameObject[] m_spline = new GameObject[splinePoints];
    GameObject m_splineRoot;
    
    State m_state;

    Vector3 gizmoCubePosition = Vector3.zero;
    Vector3 gizmoCubeSize = new Vector3(0.25f, 0.25f, 0.25f);
    
    public bool Dead { get { return m_state == State.Dying; }}
    
    /// <summary>
    /// Builds the rocket spline hierarchy once, with all nodes at the origin until the first
    /// launch. It then enters Flying and starts this object's AudioSource.
    /// </summary>
    void Start()
    {
        m_splineRoot = new GameObject("Rocket Spline Root");
        m_splineRoot.transform.position = Vector3.zero;
        for (int i = 0; i < splinePoints; ++i)
        {
            m_spline[i] = new GameObject("Spline Node " + i);
            m_spline[i].transform.position = Vector3.zero;
            m_spline[i].transform.parent = m_splineRoot.transform;
        }
        
        DoFlying();
        audio.Play();
    }
    
    /// <summary>
    /// The spine bone found here is the point CanSeePlayer traces toward, while gun shots aim at
    /// the model root raised one unit.
    /// </summary>
    public override void OnInstantiate()
    {
        m_enemyModelHelicopter = GetComponent<EnemyModelHelicopter>();
        
        PlayerModelBehaviour player = FindObjectOfType(typeof(PlayerModelBehaviour)) as PlayerModelBehaviour;
        m_playerTransform = player.GetModelTransform();
        m_playerTargetTransform = Utils.FindTransform(m_playerTransform, "Bip01 Spine3");
        m_collisionGeometryMask = 1 << LayerMask.NameToLayer("Collision Geometry");
        m_playerLayer = LayerMask.NameToLayer("Player");
        m_playerLayerMask = 1 << m_playerLayer;
        m_splashesLayer = LayerMask.NameToLayer("Splashes Collision Geometry");
        m_splashesLayerMask = 1 << m_splashesLayer;
        m_hitParams = ScriptableObject.CreateInstance<HitParametersObject>();
    }
    
    /// <summary>
    /// Resets health and burst size from the enemy type attached to this instance and sets the
    /// state to Flying. m_timeToNextShot is left as it was.
    /// </summary>
    public void OnSpawn()
    {
        m_enemyType = GetComponent<EnemyInstanceHelicopter>().GetEnemyType() as EnemyTypeDataHelicopter;
        m_health = m_healthTotal = m_enemyType.Health;
        m_state = State.Flying;
        m_shotsLeft = m_shotsCount = m_enemyType.m_burstShotsCount;
    }
    
    void Update()
    {
        switch(m_state)
        {
            case State.Flying:
                updateFlying();
                break;
            case State.Reloading:
                updateReloading();
                break;
            case State.LaunchRocket:
                updateLaunchRocket();
                break;
            case State.Shooting:
                updateShooting();
                break;
        }
    }
    
    void updateFlying()
    {
        m_timeToNextShot -= Time.deltaTime;
        if (m_timeToNextShot <= 0f)
        {
            StartShooting();
        }
    }
    
    /// <summary>
    /// Runs every frame while Reloading: it refills the burst and retries DoShoot. DoShoot returns
    /// Shooting only once the gun has line of sight, so until then this repeats each frame, and the
    /// gun time does not count down meanwhile.
    /// </summary>
    void updateReloading()
    {
        m_shotsLeft = m_shotsCount;
        DoShoot();
    }

    /// <summary>
    /// The gun time and the shot interval count down together. When the gun time runs out, shooting
    /// ends even mid-burst and the rocket phase begins.
    /// </summary>
    void updateShooting()
    {
        m_gunShootingTime -= Time.deltaTime;
        if (m_gunShootingTime > 0f)
        {
            m_timeBetweenShots -= Time.deltaTime;
            // The interval restarts with each shot taken, so a shot blocked by sight uses up its
            // interval too.
            if (m_timeBetweenShots <= 0f)
            {
                m_timeBetweenShots = 1f / m_enemyType.m_bulletsPerSecond;
                // The count runs down to zero. With m_shotsCount 3 it goes to 2 and then 1 with a
                // shot each, then 0 switches to Reloading, whose DoShoot fires the third shot with
                // the count refilled.
                --m_shotsLeft;
                if (m_shotsLeft > 0)
                {
                    DoShoot();
                }
                else
                {
                    m_state = State.Reloading;
                }
            }
            
            // The player is sampled every frame, but only in the final m_missileThreatTime seconds
            // of the phase, so the rocket later flies to where the player stood near the end of
            // the gunfire.
            if (m_gunShootingTime <= m_enemyType.m_missileThreatTime)
            {
                m_oldPlayerPosition = m_playerTransform.position;
            }
        }
        else
        {
            // The gun sound stops before the rocket phase, and DoShoot restarts it on the next
            // shot.
            m_enemyModelHelicopter.GetGun().audio.Stop();
            StartLaunchRocket();
        }
    }
    
    /// <summary>
    /// Counts down the random delay. If DoLaunchRocket declines to launch, the state stays
    /// LaunchRocket and the launch is retried every following frame.
    /// </summary>
    void updateLaunchRocket()
    {
        m_timeToRocketLaunch -= Time.deltaTime;
        if (m_timeToRocketLaunch <= 0f)
        {
            DoLaunchRocket();
        }
    }
    
    /// <summary>
    /// Casts toward the spine bone against collision geometry and the player layer, with no
    /// distance limit. It returns true only when the first collider hit is on the player layer, so
    /// any geometry in between blocks sight.
    /// </summary>
    public bool CanSeePlayer(Vector3 helicopterPosition)
    {
        Vector3 target = m_playerTargetTransform.position;
        Vector3 origin = helicopterPosition;
        RaycastHit res;
        bool hit = Physics.Raycast(origin, target - origin, out res, Mathf.Infinity, m_collisionGeometryMask | m_playerLayerMask);
        if (hit && res.collider.gameObject.layer == m_playerLayer)
            return true;
        return false;
    }
    
    /// <summary>
    /// Only picks the sweep line and sets the phase timer; shots are fired from updateShooting once
    /// the shot interval runs out.
    /// </summary>
    public void StartShooting()
    {
        m_shootingDelta.x = UnityEngine.Random.Range(m_shootingDeltaMin.x, m_shootingDeltaMax.x);
        if (UnityEngine.Random.Range(0f, 1f) > 0.5f )
            m_shootingDelta.x = -m_shootingDelta.x;

        m_shootingDelta.y = UnityEngine.Random.Range(m_shootingDeltaMin.y, m_shootingDeltaMax.y);
        
        // Example: 10 shots, x scale 0.25 and y scale 0.5 give sum -2, a start offset of (-0.5,
        // -0.1, 0) and an end of (0.5, 0.1, 0). A flipped sign mirrors the x values.
        float sum = -m_shotsCount * 0.2f;
        Vector3 shootingPos = new Vector3(sum * m_shootingDelta.x, -0.2f * m_shootingDelta.y, 0f);

        m_shootingStartPos = shootingPos;
        m_shootingEndPos = -shootingPos;
        m_shootingCurPos = m_shootingStartPos;
        
        m_gunShootingTime = m_enemyType.m_gunShootingTime;
        m_state = State.Shooting;
    }
    
    void StartLaunchRocket()
    {
        // With the default range the rocket waits a random 0.5 to 1 second.
        m_timeToRocketLaunch = UnityEngine.Random.Range(m_timeBetweenShootMin, m_timeBetweenShootMax);
        m_state = State.LaunchRocket;
    }
    
    /// <summary>
    /// Entered from Start and after each successful rocket launch, restarting the idle countdown
    /// before the next shooting phase.
    /// </summary>
    public void DoFlying()
    {
        m_state = State.Flying;
        m_timeToNextShot = m_enemyType.m_idleTime;
    }
    
    /// <summary>
    /// Fires one hitscan shot. Without line of sight from the gun it returns before touching state,
    /// sound or counters. Otherwise it enters Shooting again, restarts the shot interval, moves the
    /// aim along the sweep line and traces toward the aim point against splash geometry and the
    /// player only.
    /// </summary>
    public void DoShoot()
    {
        if (!CanSeePlayer(m_enemyModelHelicopter.GunPosition))
            return;
        
        m_state = State.Shooting;
        m_timeBetweenShots = 1f / m_enemyType.m_bulletsPerSecond;
        
        m_enemyModelHelicopter.GetGun().audio.Play();
        
        float z = UnityEngine.Random.Range(m_shootingDeltaY.x, m_shootingDeltaY.y);
        if (UnityEngine.Random.Range(0f, 1f) > 0.5f )
            z = -z;
        // The aim moves along the line in proportion to the shots already fired. With 70 shots and
        // 35 left it is at the midpoint. The y jitter is added on top.
        m_shootingCurPos = m_shootingStartPos + ((m_shootingEndPos - m_shootingStartPos) * (1 - ((float)m_shotsLeft / (float)m_shotsCount)));
        m_shootingCurPos.y += z;
        
        // On the burst's last shot the line is reversed, so the burst after reloading sweeps back
        // the other way.
        if (m_shotsLeft == 1)
        {
            // switch start -> end
            Vector3 temp = m_shootingStartPos;
            m_shootingStartPos = m_shootingEndPos;
            m_shootingEndPos = temp;
        }
        
        // The aim point is the sweep offset plus the player model's position raised one unit. The
        // offset is in world axes, not relative to the helicopter.
        Vector3 to = m_shootingCurPos + m_playerTransform.position + Vector3.up;
        Vector3 from = m_enemyModelHelicopter.GunPosition;
        
        int combinedMask = m_splashesLayerMask | m_playerLayerMask;
        RaycastHit res;
        bool hit = Physics.Raycast(from, to - from, out res, Mathf.Infinity, combinedMask);
        if (hit)
        {
            // The shared hit object is filled before dispatch. Splash hits reach the struck object
            // by message, and any other hit under this mask is on the player layer.
            m_hitParams.m_weaponType = WeaponParameters.WeaponType.Gun;
            m_hitParams.m_damage = m_enemyType.m_shotDamage;
            m_hitParams.m_hit = res;

            // process hit
            if (res.collider.gameObject.layer == m_splashesLayer)
            {
                m_hitParams.m_hit.transform.SendMessage("onHit", m_hitParams, SendMessageOptions.DontRequireReceiver);
            }
            else
            {   
                // hit player
                HUD_ControlsEventsHandling.Instance.AddPainIndicator(from);
                PlayerBehaviour.m_Instance.onHit(m_hitParams);
            }
            BulletTrailsManager.Instance.Shoot(m_enemyType.TrailType, from, res.point);
        }
        else
        {
            // On a miss, a second unmasked raycast ends the tracer at whatever surface lies
            // beyond. With nothing there, the tracer stops 10 units past the aim point.
            Vector3 trailEnd = Vector3.zero;
            if (Physics.Raycast(from, to - from, out res, Mathf.Infinity))
                trailEnd = res.point;
            else
                trailEnd = to + (to - from).normalized * 10f;
            BulletTrailsManager.Instance.Shoot(m_enemyType.TrailType, from, trailEnd);
        }
        
        m_enemyModelHelicopter.DoMuzzleFlash();
    }
    
    /// <summary>
    /// Returns without changing state while an earlier rocket object still exists or neither launch
    /// point can see the player, leaving updateLaunchRocket to retry each frame.
    /// </summary>
    void DoLaunchRocket()
    {
        if (m_launchedRocket)
            return;

        bool can1 = CanSeePlayer(m_enemyModelHelicopter.GetRocketDummy1Position);
        bool can2 = CanSeePlayer(m_enemyModelHelicopter.GetRocketDummy2Position);

        if (!can1 && !can2)
            return;
        
        // Falls back to the live player position only when no sample was ever taken.
        Vector3 target = m_oldPlayerPosition;
        if (target == Vector3.zero)
            target = m_playerTransform.position;
        
        // Squared distances are enough to compare the two launch points. When both can see the
        // player the nearer one fires, and ties go to dummy 2.
        float magn1 = (target - m_enemyModelHelicopter.GetRocketDummy1Position).sqrMagnitude;
        float magn2 = (target - m_enemyModelHelicopter.GetRocketDummy2Position).sqrMagnitude;

        Vector3 pos = Vector3.zero;
        if (can1 && can2)
        {
            if (magn1 < magn2)
            {
                pos = m_enemyModelHelicopter.GetRocketDummy1Position;
            }
            else
            {
                pos = m_enemyModelHelicopter.GetRocketDummy2Position;
            }
        }
        else if (can1)
        {
            pos = m_enemyModelHelicopter.GetRocketDummy1Position;
        }
        else if (can2)
        {
            pos = m_enemyModelHelicopter.GetRocketDummy2Position;
        }
        
        m_launchedRocket = (GameObject)Instantiate(EnemiesManager.Data.HelicopterRocketPrefab, pos, Quaternion.identity);
        // The rocket ignores collisions with the helicopter's own model collider, so it cannot
        // collide with its launcher.
        Collider collider = m_enemyModelHelicopter.GetModel().collider;
        if (collider)
            Physics.IgnoreCollision(m_launchedRocket.rigidbody.collider, collider);
        
        Projectile projectile = m_launchedRocket.GetComponent<Projectile>();
        // Damage is set only if the prefab carries a Projectile component.
        if (projectile)
            projectile.m_damage = m_enemyType.m_rocketDamage;

        Vector3 direction = target - pos;
        // The ground target lies one unit short of the target along the flight line and is then
        // flattened to y = 0. Example: launch (0,20,0) and target (10,0,0) give about (9.55,0,0)
        // and a distance of about 22.2. The midpoint node is then (4.78,10,0), pushed 2.22 units
        // along the model's right vector.
        Vector3 groundTarget = target - direction.normalized;
        groundTarget.y = 0f;
        Vector3 side = m_enemyModelHelicopter.GetModel().transform.right;
        Vector3 rocketDelta = groundTarget;
        float dist = (rocketDelta - pos).magnitude;
        
        // The three shared nodes are placed, then handed as one root to a SplineController added
        // to the rocket, set to run once over the type's rocket fly time.
        m_splineRoot.SetActiveRecursively(true);
        m_spline[0].transform.position = pos;
        m_spline[1].transform.position = (pos + rocketDelta) / 2 + side.normalized * dist / 10.0f;
        m_spline[2].transform.position = rocketDelta;
        
        SplineController sc = m_launchedRocket.gameObject.AddComponent<SplineController>();
        sc.SplineRoot = m_splineRoot;
        sc.Duration = m_enemyType.m_rocketFlyTime;
        sc.WrapMode = eWrapMode.ONCE;
        
        HUD_MessageManager.Instance.AddMessage(TextManager.getString("missile_launch"), 2, m_enemyType.m_rocketFlyTime, true);

        m_enemyModelHelicopter.DoMuzzleFlash();
        
        DoFlying();
    }
    
    /// <summary>
    /// Editor aid that draws a green cube at gizmoCubePosition and red cubes at each spline node.
    /// The null checks cover edit mode, where Start has not yet created the nodes.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(gizmoCubePosition, gizmoCubeSize);

        if (m_spline != null && m_spline.Length >= splinePoints)
        {
            Gizmos.color = Color.red;
            for (int i = 0; i < m_spline.Length; ++i)
            {
                if (m_spline[i] != null)
                {
                    Gizmos.DrawCube(m_spline[i].transform.position, gizmoCubeSize);
                }
            }
        }
    }
    
    /// <summary>
    /// Body hits cause damage only from launcher weapons. Hits on any other body part always cause
    /// damage. Hits after the death are ignored, so kill statistics and arcade score run once.
    /// </summary>
    public void OnHit(HitParametersObject hitParams)
    {
        if (Dead)
            return;
        bool damaged = false;
        if (hitParams.m_bodyPart == HitParametersObject.BodyPart.Body)
        {
            if (hitParams.m_weaponType == WeaponParameters.WeaponType.Launcher)
            {
                m_health -= hitParams.m_damage;
                damaged = true;
            }
        }
        else
        {
            m_health -= hitParams.m_damage;
            damaged = true;
        }
        // Death is checked even when this hit did no damage. The Dead guard above means this block
        // runs at most once, because DoDeath sets Dying.
        if (m_health <= 0)
        {
            GameStatistics.addValue("kills");
            GameStatistics.addKillByWeapon(hitParams.m_weaponType);
            if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Boss)
                GameStatistics.addValue("bosses_kills");

            GameStatistics.addValue("takedown_helicopters");

            SessionData session = SessionData.instance;

            if (session.missionType == MissionData.Type.Arcade)
            {
                // The arcade score starts from base health and is scaled by wave progress across
                // missions, plus a hit-distance term. It is then scaled by the multikill,
                // headshot, boss and cars coefficients. Example with health 100, wave 2, 10 waves
                // per mission, mission index 1 and wave coefficient 0.1: 100 × (1 + 12 × 0.1) =
                // 220 before the distance term.
                float score = 1f;
                
                score *= m_enemyType.Health;
                int progress = SaveManager.instance.GetLocationCurrentMissionIndex(session.missionData.location_id, MissionData.Type.Arcade);
                score *= (1 + (EnemiesManager.Instance.CurrentWaveNumber + Config.commonSettings.m_arcadeWavesCount * progress) * Config.commonSettings.m_arcadeScoreWaveCoeff);
                score += hitParams.m_hit.distance * Config.commonSettings.m_arcadeScoreDistanceCoeff;
                score *= (1+ (SessionData.instance.Multikill * Config.commonSettings.m_arcadeScoreMultikillCoeff));
                score *= (1+ (SessionData.instance.HeadshotsOnly * Config.commonSettings.m_arcadeScoreHeadshotsCoeff));
                if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Boss)
                    score *= Config.commonSettings.m_arcadeScoreBossCoeff;

                score *= Config.commonSettings.m_arcadeScoreCarsCoeff;

                // The float score is truncated to int, and the value returned by incScores is what
                // gets shown and logged.
                int total = session.incScores((int)score);
                Utils.ShowEnemiesValue(transform.position, total);
                Debug.Log("ARCADE MODE score +" + total);
            }

            DoDeath();
        }
        // Debug builds outside arcade show the raw damage of any hit that lowered health.
        if (Debug.isDebugBuild && damaged && SessionData.instance.missionType != MissionData.Type.Arcade)
        {
            Utils.ShowEnemiesValue(transform.position, hitParams.m_damage);
        }
    }

    /// <summary>
    /// Only the first call acts. It spawns the destroyed model at the live model's pose and sends
    /// OnDead with it to this object's components, then calls ProcessDeath.
    /// </summary>
    public void DoDeath()
    {
        if( m_state != State.Dying )
        {
            m_state = State.Dying;

            GameObject model = m_enemyModelHelicopter.GetModel();
            GameObject obj = (GameObject)Instantiate(m_enemyModelHelicopter.GetDestroyedModel(), model.transform.position, model.transform.rotation);
            SendMessage("OnDead", obj, SendMessageOptions.DontRequireReceiver);
            
            m_enemyType.ProcessDeath();
        }
    }
    
    /// <summary>
    /// Unlike DoDeath this has no guard, so each call clones the live model again. The clone is
    /// sent with OnFlyAway to this object's components, and Dead stays false.
    /// </summary>
    public void DoFlyAway()
    {
        m_state = State.FlyingAway;
        GameObject model = m_enemyModelHelicopter.GetModel();
        GameObject obj = (GameObject)Instantiate(model, model.transform.position, model.transform.rotation);
        SendMessage("OnFlyAway", obj, SendMessageOptions.DontRequireReceiver);
    }
    
    public Vector3 GetHeadPosition()
    {
        return transform.position;
    }
    
    /// <summary>
    /// Fraction of starting health left, which goes negative after an overshooting killing hit.
    /// </summary>
    public float GetHealthPercentage()
    {
        return m_health / m_healthTotal;
    }
}
