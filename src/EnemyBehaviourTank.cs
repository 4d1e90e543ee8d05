/*
 * Runs a tank as a per-frame state machine. While moving, it spins wheels and scrolls track
 * textures to match how far the tank moved; while attacking, it turns the gun toward the player
 * horizontally, then vertically, and fires a rocket. StartShooting begins a burst: each shot
 * either starts a reload timer that leads to the next shot or, after the last shot, an idle timer
 * that starts a new burst. Aiming, rotation progress and the rocket target are shared fields that
 * each phase resets before the next one reads them. Only Launcher hits hurt the tank, and the
 * Dying state makes later hits and deaths do nothing.
 */
using UnityEngine;

public class EnemyBehaviourTank : EnemyBehaviour, IEnemyTarget
{
    /// <summary>
    /// Squared per-frame displacement above this counts as moving, so anything under about 1e-5
    /// units in a frame is treated as standing still.
    /// </summary>
    private const float EPS = 1E-10F;

    /// <summary>
    /// None is 0, so a fresh component sits in None until something calls StartMoving,
    /// StartShooting or DoIdle; Update does nothing in None or Dying.
    /// </summary>
    private enum State
    {
        None = 0,
        Idle,
        Moving,
        Shooting,
        Reloading,
        RotatingGunHorizontal,
        RotatingGunVertical,
        Dying
    }

    private float m_health;
    private float m_healthTotal;

    private EnemyTypeDataTank m_enemyType;
    private EnemyModelTank m_enemyModelTank;

    private Transform m_tankGunDummyHorizTransform;
    private Transform m_tankGunDummyVertTransform;
    private Transform m_tankFireDummyTransform;
    private Transform m_tankTransform;
    private Transform m_playerTransform;

    /// <summary>
    /// Set when aiming starts and reused by DoShot, so the rocket flies to where the player was
    /// when the gun began to turn.
    /// </summary>
    private Vector3 m_rocketTarget = Vector3.zero;

    /// <summary>
    /// Rotation angles are in degrees. m_currentAngle and m_lastAngle track progress within the
    /// current phase and are reset to zero before each phase.
    /// </summary>
    private float m_horizontalAngle;
    private float m_verticalAngle;
    private float m_currentAngle;
    private float m_lastAngle;

    /// <summary>
    /// Durations equal the absolute angle times m_gunRotationTime, for example 40 degrees × 0.05
    /// gives 2 seconds.
    /// </summary>
    private float m_rotationHorizontalTime;
    private float m_rotationVerticalTime;

    private float m_rotationHorizontalTimeLeft;
    private float m_rotationVerticalTimeLeft;
    private Vector3 m_lookVector = Vector3.zero;

    private float m_idleTimeLeft;
    private float m_reloadingTimeLeft;

    /// <summary>
    /// Shots left in the current burst, reset from the enemy type by StartShooting.
    /// </summary>
    private int m_shotsCount;

    private Vector3 m_lastTankPos = Vector3.zero;
    private Vector3 m_curTankPos = Vector3.zero;

    private EnemyModelTank.WheelData[] m_leftTankWheels;
    private EnemyModelTank.WheelData[] m_rightTankWheels;

    private GameObject m_leftTankTrack;
    private GameObject m_rightTankTrack;

    /// <summary>
    /// Kept wrapped into [0, 1) and applied as a negative vertical UV offset so the tracks appear
    /// to roll.
    /// </summary>
    private float m_leftTrackTextureOffset;
    private float m_rightTrackTextureOffset;

    public float m_layAfterDeathTime = 5.0f;

    private State m_state;


    void SetState(State state)
    {
        m_state = state;
    }

    public override void OnInstantiate()
    {
        m_enemyModelTank = GetComponent<EnemyModelTank>();
        m_tankTransform = m_enemyModelTank.GetModelTransform();
        m_tankGunDummyHorizTransform = m_enemyModelTank.GetGunDummyHorizTransform();
        m_tankGunDummyVertTransform = m_enemyModelTank.GetGunDummyVertTransform();
        m_tankFireDummyTransform = m_enemyModelTank.GetFireDummyTransform();
        m_leftTankWheels = m_enemyModelTank.GetLeftWheels();
        m_rightTankWheels = m_enemyModelTank.GetRightWheels();
        m_leftTankTrack = m_enemyModelTank.GetLeftTrack();
        m_rightTankTrack = m_enemyModelTank.GetRightTrack();
        
        // Expects a PlayerModelBehaviour in the scene when the tank is instantiated.
        PlayerModelBehaviour pmb = FindObjectOfType(typeof(PlayerModelBehaviour)) as PlayerModelBehaviour;
        m_playerTransform = pmb.GetModelTransform();
    }

    public void OnSpawn()
    {
        
        m_enemyType = GetComponent<EnemyInstanceTank>().GetEnemyType() as EnemyTypeDataTank;
        m_health = m_healthTotal = m_enemyType.Health;
    }

    /// <summary>
    /// Shooting is handled with no per-frame work, and Dying and None have no case, so a dead tank
    /// stops all behaviour.
    /// </summary>
    void Update()
    {
        switch (m_state)
        {
            case State.Idle:
                UpdateIdle();
                break;
            case State.Moving:
                UpdateMoving();
                break;
            case State.Shooting:
                UpdateShooting();
                break;
            case State.Reloading:
                UpdateReloading();
                break;
            case State.RotatingGunHorizontal:
                UpdateRotationHorizontal();
                break;
            case State.RotatingGunVertical:
                UpdateRotationVertical();
                break;
        }
    }

    void UpdateMoving()
    {
        m_curTankPos = m_tankTransform.position;

        // Comparing squared length avoids a square root.
        bool moving = (m_curTankPos - m_lastTankPos).sqrMagnitude > EPS;
        
        if (moving)
        {
            DoRotateWheels();
        }

        // Stored every frame so the next call measures one frame of motion.
        m_lastTankPos = m_curTankPos;
    }

    /// <summary>
    /// Counts down only while time is positive; when it crosses zero, a new burst begins.
    /// </summary>
    void UpdateIdle()
    {
        if (m_idleTimeLeft > 0)
        {
            m_idleTimeLeft -= Time.deltaTime;
            if (m_idleTimeLeft <= 0)
            {
                StartShooting();
            }
        }
    }

    /// <summary>
    /// DoShot moves on to Idle or Reloading before it returns, so this state does not last past the
    /// shot.
    /// </summary>
    void UpdateShooting()
    {
    }

    /// <summary>
    /// When the timer crosses zero, the next shot of the burst fires.
    /// </summary>
    void UpdateReloading()
    {
        if (m_reloadingTimeLeft > 0)
        {
            m_reloadingTimeLeft -= Time.deltaTime;
            if (m_reloadingTimeLeft <= 0)
            {
                DoShot();
            }
        }
    }

    void UpdateRotationHorizontal()
    {

        // t is the elapsed fraction of the turn. The gun is rotated only by the change since the
        // last frame, and the last frame snaps to the full angle. For example, 40 degrees over 2
        // seconds gives 10 degrees after 0.5 seconds, and the total is exactly 40.
        if (m_rotationHorizontalTimeLeft > 0)
        {
            m_rotationHorizontalTimeLeft -= Time.deltaTime;
            if (m_rotationHorizontalTimeLeft <= 0)
            {
                m_currentAngle = m_horizontalAngle;
            }
            else
            {
                float t = 1.0f - m_rotationHorizontalTimeLeft / m_rotationHorizontalTime;
                m_currentAngle = Mathf.LerpAngle(0, m_horizontalAngle, t);
            }

            float delta = m_currentAngle - m_lastAngle;

            m_tankGunDummyHorizTransform.Rotate(Vector3.up, delta);
            m_lastAngle = m_currentAngle;
        }
        else
        {
            // The vertical angle is unsigned, so it is negated when the barrel tip sits below the
            // aim point. A negative turn about the local x axis tilts the barrel up.
            m_verticalAngle = Vector3.Angle(m_lookVector, m_tankGunDummyVertTransform.forward);
            Vector3 barrelTip = m_tankGunDummyVertTransform.position + m_tankGunDummyVertTransform.forward;
            Vector3 aimPoint = m_tankGunDummyVertTransform.position + m_lookVector;

            if (barrelTip.y < aimPoint.y)
            {
                m_verticalAngle = -m_verticalAngle;
            }

            m_rotationVerticalTimeLeft = m_rotationVerticalTime = Mathf.Abs(m_verticalAngle) * m_enemyType.m_gunRotationTime;
            // The same audio source on the horizontal dummy plays during both phases, so it starts
            // only if it is not already playing.
            if (m_rotationVerticalTime > 0 && !m_tankGunDummyHorizTransform.gameObject.audio.isPlaying)
            {
                m_tankGunDummyHorizTransform.gameObject.audio.Play();
            }
            // Resets progress so the vertical phase starts its interpolation from zero.
            m_currentAngle = m_lastAngle = 0.0f;


            SetState(State.RotatingGunVertical);
        }
    }

    void UpdateRotationVertical()
    {

        if (m_rotationVerticalTimeLeft > 0)
        {
            m_rotationVerticalTimeLeft -= Time.deltaTime;
            if (m_rotationVerticalTimeLeft <= 0)
            {
                m_currentAngle = m_verticalAngle;
            }
            else
            {
                float t = 1.0f - m_rotationVerticalTimeLeft / m_rotationVerticalTime;
                m_currentAngle = Mathf.LerpAngle(0, m_verticalAngle, t);
            }

            float delta = m_currentAngle - m_lastAngle;

            m_tankGunDummyVertTransform.Rotate(Vector3.right, delta);
            m_lastAngle = m_currentAngle;
        }
        else
        {
            // Both rotation phases are done, so the turning sound stops and the shot fires.
            m_tankGunDummyHorizTransform.gameObject.audio.Stop();
            DoShot();
        }
    }

    /// <summary>
    /// Seeding both positions with the current one makes the first frame's displacement zero, so
    /// the wheels do not jump.
    /// </summary>
    public void StartMoving()
    {
        SetState(State.Moving);

        m_lastTankPos = m_tankTransform.position;
        m_curTankPos = m_tankTransform.position;
        
        m_enemyModelTank.GetModel().audio.Play();
    }

    /// <summary>
    /// Stops the engine sound. Setting the shot count here is enough because aiming only advances
    /// in later Update calls, so no shot fires before it is set.
    /// </summary>
    public void StartShooting()
    {
        m_enemyModelTank.GetModel().audio.Stop();
        DoRotateGunToPlayer();
        m_shotsCount = m_enemyType.m_shotsCount;
    }

    /// <summary>
    /// Speed is signed by whether motion runs along the tank's forward. Speed times the frame time
    /// gives back the signed distance, so wheel angle = distance / radius; for example, 0.1 units
    /// with radius 0.5 turns a wheel by 0.2. The same distance is added to each track's UV offset.
    /// </summary>
    private void DoRotateWheels()
    {
        Vector3 moving = m_curTankPos - m_lastTankPos;
        float sign = Vector3.Dot(m_tankTransform.forward, moving.normalized) > 0 ? 1.0f : -1.0f;
        float deltaTime = Time.deltaTime; 

        float speed = sign * moving.magnitude / deltaTime;
        float angularSpeed = 0.0f;
        float angle = 0.0f;
        Vector3 rotationAxis = Vector3.right;

        for (int i = 0; i < m_leftTankWheels.Length; ++i)
        {
            angularSpeed = speed / m_leftTankWheels[i].radius;  
            angle = angularSpeed * deltaTime;
            m_leftTankWheels[i].wheelTransform.RotateAroundLocal(rotationAxis, angle);
        }

        m_leftTrackTextureOffset = Mathf.Repeat(m_leftTrackTextureOffset + speed * deltaTime, 1.0f);

        m_leftTankTrack.renderer.material.SetTextureOffset("_MainTex", new Vector2(0f, -m_leftTrackTextureOffset));

        for (int i = 0; i < m_rightTankWheels.Length; ++i)
        {
            angularSpeed = speed / m_rightTankWheels[i].radius;
            angle = angularSpeed * deltaTime;
            m_rightTankWheels[i].wheelTransform.RotateAroundLocal(rotationAxis, angle);
        }

        m_rightTrackTextureOffset = Mathf.Repeat(m_rightTrackTextureOffset + speed * deltaTime, 1.0f);

        m_rightTankTrack.renderer.material.SetTextureOffset("_MainTex", new Vector2(0f, -m_rightTrackTextureOffset));
    }

    /// <summary>
    /// Aims 1 unit above the player's position. Both vectors are flattened to the ground plane, and
    /// the sign of cross.y makes a target on the right a positive angle. That matches Rotate about
    /// up, which turns the gun clockwise seen from above.
    /// </summary>
    void DoRotateGunToPlayer()
    {
        //-- горизонтальные повороты

        m_rocketTarget = m_playerTransform.position + Vector3.up;

        m_lookVector = m_rocketTarget - m_tankGunDummyHorizTransform.position;
        m_lookVector.Normalize();

        Vector3 gunForward = m_tankGunDummyHorizTransform.forward;
        Vector3 flatLook = new Vector3(m_lookVector.x, 0, m_lookVector.z);
        Vector3 flatGunForward = new Vector3(gunForward.x, 0, gunForward.z);
        Vector3 cross = Vector3.Cross(flatGunForward, flatLook);

        m_horizontalAngle = Vector3.Angle(flatLook, flatGunForward);

        if(cross.y < 0)
            m_horizontalAngle = -m_horizontalAngle;
        
        m_currentAngle = 0.0f;
        m_lastAngle = 0.0f;
        // A zero angle gives zero time; the next Update then goes straight to the vertical phase
        // with no sound.
        m_rotationHorizontalTime = m_rotationHorizontalTimeLeft = Mathf.Abs(m_horizontalAngle) * m_enemyType.m_gunRotationTime;
        if(m_rotationHorizontalTime > 0)
            m_tankGunDummyHorizTransform.audio.Play();
        
        SetState(State.RotatingGunHorizontal);
    }

    /// <summary>
    /// Gravity is off, so velocity = offset / fly time carries the rocket to the aim point in
    /// exactly m_rocketFlyTime; for example, 60 units in 3 seconds gives 20 units per second. The
    /// rocket is destroyed one second after it should arrive.
    /// </summary>
    void DoShot()
    {
        SetState(State.Shooting);

        Vector3 fireTarget = m_rocketTarget;
        Vector3 fireOrigin = m_tankFireDummyTransform.position;

        m_enemyModelTank.GetGunBarrel().audio.Play();

        // спавним ракету
        GameObject rocket = (GameObject)Instantiate(EnemiesManager.Data.RocketPrefab);
        rocket.transform.position = m_tankFireDummyTransform.position;
        rocket.transform.rotation = m_tankFireDummyTransform.rotation;
        Projectile projectile = rocket.GetComponent<Projectile>();
        if (projectile)
            projectile.m_damage = m_enemyType.m_shotDamage;
        rocket.rigidbody.useGravity = false;

        rocket.rigidbody.velocity = (fireTarget - fireOrigin) / m_enemyType.m_rocketFlyTime;

        DelayedDestroyer dd = rocket.AddComponent<DelayedDestroyer>();
        dd.Delay = m_enemyType.m_rocketFlyTime + 1;

        // сообщение
        HUD_MessageManager.Instance.AddMessage(TextManager.getString("missile_launch"), 2, m_enemyType.m_rocketFlyTime, true);

        m_enemyModelTank.GetGunMuzzleFlash().Flash();

        // After the last shot of the burst the tank goes idle; otherwise it reloads for the next
        // shot.
        if (--m_shotsCount == 0)
        {
            DoIdle();
        }
        else
        {
            DoReload();
        }
        
    }

    /// <summary>
    /// Switches to wheel animation without resetting the stored positions, and lets any component
    /// on this object react to OnLeave.
    /// </summary>
    public void DoLeave()
    {
        SetState(State.Moving);
        SendMessage("OnLeave", SendMessageOptions.DontRequireReceiver);
    }

    public void DoReload()
    {
        SetState(State.Reloading); 
        m_reloadingTimeLeft = m_enemyType.m_reloadingTime;
    }

    /// <summary>
    /// Hits from any weapon other than Launcher are ignored and show no damage number. The score
    /// formula matches the jeep's, including the cars coefficient.
    /// </summary>
    public void OnHit(HitParametersObject hitParams)
    {
        if (IsDead())
            return;
        bool damaged = false;
        
        if (hitParams.m_weaponType == WeaponParameters.WeaponType.Launcher)
        {
            m_health -= hitParams.m_damage;
            damaged = true;

            if (m_health <= 0)
            {
                GameStatistics.addValue("kills");
                GameStatistics.addKillByWeapon(hitParams.m_weaponType);

                if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Boss)
                    GameStatistics.addValue("bosses_kills");

                //Scoring
                SessionData session = SessionData.instance;
                if (session.missionType == MissionData.Type.Arcade)
                {
                    float score = 1.0f;

                    score *= m_enemyType.Health;
                    int currentMissionIndex = SaveManager.instance.GetLocationCurrentMissionIndex(session.missionData.location_id, MissionData.Type.Arcade);
                    score *= 1.0f + (EnemiesManager.Instance.CurrentWaveNumber + Config.commonSettings.m_arcadeWavesCount * currentMissionIndex) * Config.commonSettings.m_arcadeScoreWaveCoeff;
                    score += ((hitParams.m_hit.distance * Config.commonSettings.m_arcadeScoreDistanceCoeff));
                    score *= 1.0f + SessionData.instance.Multikill * Config.commonSettings.m_arcadeScoreMultikillCoeff;
                    score *= 1.0f + SessionData.instance.HeadshotsOnly * Config.commonSettings.m_arcadeScoreHeadshotsCoeff;

                    if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Boss)
                        score *= Config.commonSettings.m_arcadeScoreBossCoeff;

                    score *= Config.commonSettings.m_arcadeScoreCarsCoeff;

                    int intScore = session.incScores((int)score);

                    Utils.ShowEnemiesValue(transform.position, intScore);
                    Debug.Log("ARCADE MODE score +" + intScore);
                }
                DoDeath();
            }
        }

        if (Debug.isDebugBuild && damaged && SessionData.instance.missionType != MissionData.Type.Arcade)
            Utils.ShowEnemiesValue(transform.position, hitParams.m_damage);
    }

    public void DoIdle()
    {
        SetState(State.Idle);
        m_idleTimeLeft = m_enemyType.m_idleTime;
    }

    /// <summary>
    /// Five explosions are placed at the tank's origin and at 1-unit offsets along -x, -z, -x-z and
    /// +x. The wreck is turned by -270 degrees about x, which equals +90, and is removed after
    /// m_layAfterDeathTime. Unlike the jeep, the tank is not moved away, and OnDead carries no
    /// argument.
    /// </summary>
    public void DoDeath()
    {
        if (IsDead())
            return;

        SetState(State.Dying);

        Vector3 origin = m_tankTransform.position;
        Vector3 minusX = new Vector3(origin.x - 1.0F, origin.y, origin.z);
        Vector3 minusZ = new Vector3(origin.x, origin.y, origin.z - 1.0F);
        Vector3 minusXZ = new Vector3(origin.x - 1.0F, origin.y, origin.z - 1.0F);
        Vector3 plusX = new Vector3(origin.x + 1.0F, origin.y, origin.z);
        

        Instantiate(EnemiesManager.Data.JeepExplosionPrefab, origin, Quaternion.identity);
        Instantiate(EnemiesManager.Data.JeepExplosionPrefab, minusX, Quaternion.identity);
        Instantiate(EnemiesManager.Data.JeepExplosionPrefab, minusZ, Quaternion.identity);
        Instantiate(EnemiesManager.Data.JeepExplosionPrefab, minusXZ, Quaternion.identity);
        Instantiate(EnemiesManager.Data.JeepExplosionPrefab, plusX, Quaternion.identity);

        GameObject destroyedTankObject = (GameObject)Instantiate(
            m_enemyModelTank.m_destroyedTank,
            m_tankTransform.position,
            m_tankTransform.rotation);

        Vector3 eulerAngles = new Vector3(-270.0f, 0.0f, 0.0f);
        destroyedTankObject.transform.Rotate(eulerAngles);

        Destroy(destroyedTankObject, m_layAfterDeathTime);

        SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
        m_enemyType.ProcessDeath();
    }

    // методы interface
    public bool IsDead()
    {
        return m_state == State.Dying;
    }

    /// <summary>
    /// Uses the vertical gun pivot as the aim point.
    /// </summary>
    public Vector3 GetHeadPosition()
    {
        return m_enemyModelTank.GetGunDummyVertTransform().position;
    }

    public float GetHealthPercentage()
    {
        // Can go below zero once health is negative, for example -50 of 500 gives -0.1.
        return m_health / m_healthTotal;
    }

    // новые методы
    public Transform GetModelTransform()
    {
        return m_enemyModelTank.GetModelTransform();
    }

    public Transform GetArmorTransform()
    {
        return m_enemyModelTank.GetArmorTransform();
    }

} // class EnemyBehaviourTank
