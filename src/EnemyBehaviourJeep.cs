/*
 * Steers a jeep toward a target point by nudging its steering and throttle a little on each call,
 * tracks the jeep's own health, and ties it to a driver and a shooter whose health and fire
 * settings come from the enemy type. OnInstantiate caches the model and must run before OnSpawn,
 * which reads the enemy type and sets up both crew behaviours. Once the state is Dying, OnHit,
 * DoStop and DoDeath all return at once, so death effects, statistics and score are applied a
 * single time. A dead driver makes DoStop schedule a delayed, certainly lethal hit through
 * WaitAndDead, and DoDeath in turn kills any crew still alive.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehaviourJeep : EnemyBehaviour, IEnemyTarget
{
    public enum State
    {
        None = -1,
        Moving = 0,
        Stop,
        Dying,
    }

    /// <summary>
    /// GetHeadPosition adds this to the jeep's position, so the aim point sits 2 units above the
    /// jeep's pivot.
    /// </summary>
    private const float m_jeepHeadOffsetY = 2.0f;

    private Vector3 m_targetPos = Vector3.zero;
    private Vector3 m_sourcePos;
    private float m_health;
    private float m_healthTotal;

    private EnemyTypeDataJeep m_enemyType;
    private EnemyModelJeep m_enemyModelJeep;

    private float m_throttle;
    private float m_steer;
    /// <summary>
    /// Both velocity caps are compared as squares against GetSqrVelocity, for example 2.2 becomes
    /// 4.84 and 7 becomes 49.
    /// </summary>
    private float m_maxTurnVelocity = 2.2f;
    private float m_maxForwardVelocity = 7.0f;
    /// <summary>
    /// Steering and throttle change by these amounts on each UpdateMoving call, not per second, so
    /// the rate of change depends on how often the method runs.
    /// </summary>
    private float m_minSteerIncrease = 0.01f;
    private float m_maxSteerIncrease = 0.25f;
    private float m_minThrottleIncrease = 0.01f;
    private float m_maxThrottleIncrease = 0.3f;

    private Transform m_jeepTransform;
    private Vector3 m_jeepHeadPosition = Vector3.zero;
    private bool m_isJeepTurn;

    private const float m_stopVelocity = 0.1f;
    private float m_minTurnAngle = 5.0f;
    private float m_criticalTurnAngle = 30.0f;

    /// <summary>
    /// UpdateStop raises m_currentDrag by m_stepDrag per call until it reaches m_drag; from zero
    /// that takes 300 calls.
    /// </summary>
    private const float m_drag = 15.0f;
    private float m_currentDrag;
    private const float m_stepDrag = 0.05f;

    private DriverBehaviour m_driverBehaviour;
    private CarShooterBehaviour m_shooterBehaviour;

    /// <summary>
    /// Dying is the end state: IsDead and Dead both test for it, and every damage or death path
    /// returns once it is set.
    /// </summary>
    public State m_state;

    public float m_layAfterDeathTime = 5.0f;

    public bool Dead
    {
        get { return m_state == State.Dying; }
    }

    /// <summary>
    /// Every state change is logged.
    /// </summary>
    void SetState(State state)
    {
        m_state = state;
        Debug.Log("BehaviourState = " + m_state);
    }
	
    // эвенты

    void Start()
    {
        SetState(State.Moving);
        audio.Play();
    }

    /// <summary>
    /// Caches the model and the jeep body's transform; UpdateMoving, GetHeadPosition, DoDeath and
    /// OnSpawn all rely on these being set first.
    /// </summary>
    public override void OnInstantiate()
    {
        m_enemyModelJeep = GetComponent<EnemyModelJeep>();
        m_jeepTransform = m_enemyModelJeep.GetJeep().transform;
    }

    // движение
    void UpdateMoving()
    {
        // Measures from the rigidbody's world center of mass rather than the transform pivot.
        m_sourcePos = m_enemyModelJeep.GetJeep().rigidbody.worldCenterOfMass;
        Vector3 forwardVector = (m_targetPos - m_sourcePos);
        // Copying the jeep's own forward y into the direction makes the angle below mostly reflect
        // heading, so a target above or below the jeep adds little turn.
        forwardVector.y = m_jeepTransform.forward.y;
        forwardVector.Normalize();
        float angle = Vector3.Angle(m_jeepTransform.forward, forwardVector);


        // In Unity's left-handed frame, a target to the jeep's right gives a positive cross.y, and
        // steer grows; a target to the left gives a negative cross.y, and steer shrinks.
        Vector3 cross = Vector3.Cross(m_jeepTransform.forward, forwardVector);

        // Steer and throttle are read back from the model each call, so each change builds on the
        // model's current value.
        m_steer = m_enemyModelJeep.GetSteer();

        // Off by more than 5 degrees, steer moves by 0.01 per call, or 0.02 past 30 degrees;
        // within 5 degrees it springs back toward zero by 0.25 per call and is clamped at zero, so
        // 0.6 goes to 0.35, then 0.1, then 0.
        if (angle > m_minTurnAngle)
        {
            m_isJeepTurn = true;
            float delta = m_minSteerIncrease;
            if (angle > m_criticalTurnAngle)
                delta *= 2;
            if (cross.y < 0)
                m_steer -= delta;
            else if (cross.y > 0)
                m_steer += delta;
        }
        else
        {
            m_isJeepTurn = false;
            if (m_steer > 0)
            {
                m_steer -= m_maxSteerIncrease;
                if (m_steer < 0)
                    m_steer = 0;
            }
            else if (m_steer < 0)
            {
                m_steer += m_maxSteerIncrease;
                if (m_steer > 0)
                    m_steer = 0;
            }
        }

        m_enemyModelJeep.SetSteer(m_steer);

        m_throttle = m_enemyModelJeep.GetThrottle();

        // While turning under 2.2 speed, the jeep speeds up by 0.01 on a sharp turn (over 30
        // degrees) and by 0.05 on a mild one; above that speed it brakes by 0.3 when sharp and by
        // 0.01 when mild. Driving straight, it holds near 7 by adding or removing 0.01.
        if (m_isJeepTurn)
        {
            if (m_enemyModelJeep.GetSqrVelocity() < (m_maxTurnVelocity * m_maxTurnVelocity))
            {
                if (angle > m_criticalTurnAngle)
                    m_throttle += m_minThrottleIncrease;
                else
                    m_throttle += 5 * m_minThrottleIncrease;
            }
            else
            {
                if (angle > m_criticalTurnAngle)
                    m_throttle -= m_maxThrottleIncrease;
                else
                    m_throttle -= m_minThrottleIncrease;
            }
        }
        else
        {
            if (m_enemyModelJeep.GetSqrVelocity() < (m_maxForwardVelocity * m_maxForwardVelocity))
                m_throttle += m_minThrottleIncrease;
            else
                m_throttle -= m_minThrottleIncrease;
        }

        m_enemyModelJeep.SetThrottle(m_throttle);

        // Editor-only rays: blue is the jeep's forward, white is the wanted heading.
        Debug.DrawRay(m_sourcePos, m_jeepTransform.forward, Color.blue);
        Debug.DrawRay(m_sourcePos, forwardVector, Color.white);
    }

    /// <summary>
    /// Cuts throttle and ramps drag up step by step so the jeep coasts to a halt rather than
    /// stopping dead.
    /// </summary>
    void UpdateStop()
    {
        m_enemyModelJeep.SetThrottle(0.0f);
        if (m_currentDrag < m_drag)
            m_currentDrag += m_stepDrag;
        m_enemyModelJeep.SetDrag(m_currentDrag);
    }
    // действия
    public void DoMove(Vector3 targetPosition)
    {
        m_targetPos = targetPosition;
        SetState(State.Moving);
        m_driverBehaviour.DoDrive();
        m_shooterBehaviour.DoIdle();
    }

    /// <summary>
    /// Always switches to Stop; the delayed kill is only scheduled when the driver is dead. The
    /// jeep dies after m_jeepDeathTime1, or after m_jeepDeathTime2 when the shooter is dead too.
    /// </summary>
    public void DoStop(HitParametersObject hitParams)
    {
        if (IsDead())
            return;

        SetState(State.Stop);

        if (m_driverBehaviour.Dead())
        {
            float time = m_enemyType.m_jeepDeathTime1;

            if (m_shooterBehaviour.Dead())
                time = m_enemyType.m_jeepDeathTime2;

            Assert.Test(hitParams != null, "EnemyBehaviourJeep. DoStop. HitParams is null!");
            // Damage is twice the type's full health, and m_health never exceeds that full health,
            // so the delayed hit kills the jeep. As a Launcher hit, it also counts toward
            // blowup_vehicles.
            HitParametersObject hit_obj = HitParametersObject.create(m_enemyType.Health * 2.0F,
                hitParams.m_isCrit, WeaponParameters.WeaponType.Launcher);
            hit_obj.m_bodyPart = HitParametersObject.BodyPart.Body;

            StartCoroutine(WaitAndDead(time, hit_obj));
        }
    }
    

    // эвенты
    public void OnSpawn()
    {
        
        // Relies on OnInstantiate having cached m_enemyModelJeep; the cast yields null if the type
        // is not EnemyTypeDataJeep.
        m_enemyType = GetComponent<EnemyInstanceJeep>().GetEnemyType() as EnemyTypeDataJeep;
        m_health = m_healthTotal = m_enemyType.Health;

        // задаем жизни водителя
        GameObject driver = m_enemyModelJeep.GetDriver();
        // Crew health and settings are applied only when the matching component is present.
        m_driverBehaviour = driver.GetComponent<DriverBehaviour>();
        if (m_driverBehaviour)
            m_driverBehaviour.SetHealth(m_enemyType.m_driverHealth);

        // задаем жизни стрелка
        GameObject shooter = m_enemyModelJeep.GetShooter();
        m_shooterBehaviour = shooter.GetComponent<CarShooterBehaviour>();
        if (m_shooterBehaviour)
        {
            m_shooterBehaviour.SetHealth(m_enemyType.m_shooterHealth);
            m_shooterBehaviour.SetIdleTime(m_enemyType.m_shooterIdleTime);
            m_shooterBehaviour.SetShootingTime(m_enemyType.m_shooterShootingTime);
            m_shooterBehaviour.SetShotDamage(m_enemyType.m_shotDamage);
            m_shooterBehaviour.SetBulletsPerSecond(m_enemyType.m_bulletsPerSecond);
            m_shooterBehaviour.SetShotsCount(m_enemyType.m_burstShotsCount);
            m_shooterBehaviour.SetBulletTrailType(m_enemyType.TrailType);
        }
    }
    
    /// <summary>
    /// Health can go negative; a hit after the death (such as the delayed one after the driver's
    /// death) is ignored, so the kill counts once.
    /// </summary>
    public void OnHit(HitParametersObject hitParams)
    {
        if (IsDead())
            return;
        // Example score with Health 100, wave 2, 5 waves per mission, mission index 1, wave
        // coefficient 0.1: 100 × (1 + 7 × 0.1) = 170. A 50-unit hit times a distance coefficient
        // of 0.2 adds 10, giving 180. Zero multikill and headshot values and coefficients of 1
        // keep it at 180, which is then truncated to an int.
        m_health -= hitParams.m_damage;
        if (m_health <= 0)
        {
            GameStatistics.addValue("kills");
            GameStatistics.addKillByWeapon(hitParams.m_weaponType);

            if (m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Boss)
                GameStatistics.addValue("bosses_kills");
            if (hitParams.m_weaponType == WeaponParameters.WeaponType.Launcher)
                GameStatistics.addValue("blowup_vehicles");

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

            DoDeath(hitParams);
        }

        // Outside Arcade, debug builds show the damage number on every hit that lands, including
        // the killing one.
        if (Debug.isDebugBuild && SessionData.instance.missionType != MissionData.Type.Arcade)
            Utils.ShowEnemiesValue(m_jeepTransform.position, hitParams.m_damage);
    }

    /// <summary>
    /// Kills any crew still alive with hits of twice their health, spawns the explosion and a
    /// burning wreck that lives m_layAfterDeathTime seconds, moves this object away, then notifies
    /// listeners and the enemy type.
    /// </summary>
    public void DoDeath(HitParametersObject hitParams)
    {
        if (IsDead())
            return;

        SetState(State.Dying);

        Assert.Test(hitParams != null, "EnemyBehaviourJeep. DoDeath. HitParams is null!");

        if (!m_driverBehaviour.Dead())
        {
            // The driver's hit uses DriverHealth while the shooter's uses m_shooterHealth; both
            // come from the same enemy type.
            HitParametersObject hit_obj = HitParametersObject.create(m_enemyType.DriverHealth * 2.0F,
                hitParams.m_isCrit, WeaponParameters.WeaponType.Launcher);
            hit_obj.m_bodyPart = HitParametersObject.BodyPart.Body;

            m_driverBehaviour.OnHit(hit_obj);
        }
        if (!m_shooterBehaviour.Dead())
        {
            HitParametersObject hit_obj = HitParametersObject.create(m_enemyType.m_shooterHealth * 2.0F,
                hitParams.m_isCrit, WeaponParameters.WeaponType.Launcher);
            hit_obj.m_bodyPart = HitParametersObject.BodyPart.Body;

            m_shooterBehaviour.OnHit(hit_obj);
        }

        //Explosion
        Instantiate(EnemiesManager.Data.JeepExplosionPrefab, m_jeepTransform.position, Quaternion.identity);

        //Leave after effects
        GameObject burnJeepInstance = (GameObject)Instantiate(
            m_enemyModelJeep.m_burnJeepObject,
            m_jeepTransform.position,
            m_jeepTransform.rotation);
        Destroy(burnJeepInstance, (m_layAfterDeathTime));

        //Disable collider
        Vector3 curpos = transform.position;
        // Lifting the object to y = 1000 takes its collider out of the play area without disabling
        // anything.
        curpos.y = 1000;
        transform.position = curpos;

        // Receivers get m_layAfterDeathTime + 0.5 (5.5 seconds by default), half a second past the
        // wreck's lifetime.
        SendMessage("OnDead", m_layAfterDeathTime + 0.5f, SendMessageOptions.DontRequireReceiver);
        m_enemyType.ProcessDeath();
    }

    /// <summary>
    /// If the jeep died some other way during the wait, OnHit returns at once and nothing is
    /// counted twice.
    /// </summary>
    IEnumerator WaitAndDead(float time, HitParametersObject hitParams)
    {
        yield return new WaitForSeconds(time);
        OnHit(hitParams);
        Debug.Log("WaitAndDead");
    }

    // методы interface
    public bool IsDead()
    {
        return m_state == State.Dying;
    }

    public Vector3 GetHeadPosition()
    {
        m_jeepHeadPosition = m_jeepTransform.position;
        m_jeepHeadPosition.y += m_jeepHeadOffsetY;
        return m_jeepHeadPosition;

    }

    /// <summary>
    /// Can drop below zero because health may go negative, for example -20 of 100 gives -0.2.
    /// </summary>
    public float GetHealthPercentage()
    {
        return m_health / m_healthTotal;
    }

    // новые методы

    public float GetHealthTotal()
    {
        return m_healthTotal;
    }

    /// <summary>
    /// Returns the configured starting value from the enemy type, not the driver's current health.
    /// </summary>
    public float GetDriverHealth()
    {
        return m_enemyType.m_driverHealth;
    }

    public float GetShooterHealth()
    {
        return m_enemyType.m_shooterHealth;
    }

} // class EnemyBehaviourJeep
