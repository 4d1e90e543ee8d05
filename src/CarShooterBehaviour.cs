/*
 * Runs a vehicle gunner through a repeating cycle of idling and then shooting at the player, and
 * takes damage as an enemy target. Its setup code sets the values through the Set methods. That
 * code must also call DoIdle to start the cycle, because Update does nothing in the starting None
 * state. Update counts the idle time down, then calls DoShot at a fixed interval until the burst
 * time or the shot count runs out. Each shot is a raycast that ends on splash geometry or the
 * player. OnHit lowers health and, at zero, hands the death to DriverBehaviour.
 */
using UnityEngine;

/// <summary>
/// The jeep's gunner: waits m_idleTime, then fires bursts of up to m_shotsCount bullets at
/// m_bulletsPerSecond towards the player for m_shootingTime, and idles again. Shots are rays that
/// stop on splash geometry or the player, as the helicopter's gun does. A target of its own (head
/// and body zones made by EnemyModelJeep).
/// </summary>
public class CarShooterBehaviour : MonoBehaviour, IEnemyTarget
{
    private enum State
    {
        None,
        Idle,
        Shooting,
        Dead
    }

    public MuzzleFlash muzzleFlash;

    /// <summary>
    /// Largest sideways and vertical miss, in metres, around the player's chest.
    /// </summary>
    public float m_spread = 0.5f;

    /// <summary>
    /// None lasts until DoIdle is called. Dead is final, since DoIdle and OnHit return early and
    /// Update has no case for it.
    /// </summary>
    private State m_state;
    private float m_health;
    private float m_healthTotal;
    private AudioSource m_audioSource;

    private float m_idleTime;
    private float m_shootingTime;
    private float m_shotDamage;
    private int m_bulletsPerSecond;
    private int m_shotsCount;
    private BulletTrailsManager.ETrailType m_trailType;

    private float m_stateTimeLeft;
    private float m_timeToNextShot;
    private int m_shotsLeft;

    private int m_playerLayer;
    private int m_splashesLayer;
    /// <summary>
    /// One object is filled in again for every shot rather than made per shot.
    /// </summary>
    private HitParametersObject m_hitParams;

    void Awake()
    {
        m_playerLayer = LayerMask.NameToLayer("Player");
        m_splashesLayer = LayerMask.NameToLayer("Splashes Collision Geometry");
        m_hitParams = ScriptableObject.CreateInstance<HitParametersObject>();
    }

    public void SetAudioSource(AudioSource audioSource) { m_audioSource = audioSource; }
    public void SetHealth(float shooterHealth) { m_health = m_healthTotal = shooterHealth; }
    public void SetIdleTime(float shooterIdleTime) { m_idleTime = shooterIdleTime; }
    public void SetShootingTime(float shooterShootingTime) { m_shootingTime = shooterShootingTime; }
    public void SetShotDamage(float shotDamage) { m_shotDamage = shotDamage; }
    public void SetBulletsPerSecond(int bulletsPerSecond) { m_bulletsPerSecond = bulletsPerSecond; }
    public void SetShotsCount(int burstShotsCount) { m_shotsCount = burstShotsCount; }
    public void SetBulletTrailType(BulletTrailsManager.ETrailType trailType) { m_trailType = trailType; }

    public bool Dead()
    {
        return m_state == State.Dead;
    }

    public void DoIdle()
    {
        if (m_state == State.Dead)
            return;
        m_state = State.Idle;
        m_stateTimeLeft = m_idleTime;
    }

    void Update()
    {
        switch (m_state)
        {
            case State.Idle:
                m_stateTimeLeft -= Time.deltaTime;
                if (m_stateTimeLeft <= 0)
                {
                    m_state = State.Shooting;
                    m_stateTimeLeft = m_shootingTime;
                    m_shotsLeft = m_shotsCount;
                    // Zero makes the first shot fire on the first shooting frame.
                    m_timeToNextShot = 0;
                }
                break;
            case State.Shooting:
                m_stateTimeLeft -= Time.deltaTime;
                m_timeToNextShot -= Time.deltaTime;
                // The burst ends on whichever runs out first. For example, 5 bullets per second
                // over 1 s fires about five shots even when m_shotsCount is 10.
                if (m_stateTimeLeft <= 0 || m_shotsLeft <= 0)
                {
                    DoIdle();
                }
                else if (m_timeToNextShot <= 0)
                {
                    // This is the shot interval: 4 bullets per second gives 0.25 s. With 0, the
                    // interval is infinite, so a burst fires only its first shot.
                    m_timeToNextShot = 1f / m_bulletsPerSecond;
                    --m_shotsLeft;
                    DoShot();
                }
                break;
        }
    }

    private void DoShot()
    {
        Vector3 from = muzzleFlash != null ? muzzleFlash.transform.position : transform.position + Vector3.up;
        // The aim point is 1 m above the model's origin, moved by up to m_spread along world x and
        // y.
        Vector3 to = PlayerModelBehaviour.Instance.GetModelTransform().position + Vector3.up
            + new Vector3(Random.Range(-m_spread, m_spread), Random.Range(-m_spread, m_spread), 0f);

        RaycastHit res;
        // The layer indices become mask bits. The ray has no length limit, so the nearest splash
        // surface or player collider takes the hit.
        if (Physics.Raycast(from, to - from, out res, Mathf.Infinity, (1 << m_splashesLayer) | (1 << m_playerLayer)))
        {
            m_hitParams.m_weaponType = WeaponParameters.WeaponType.Gun;
            m_hitParams.m_damage = m_shotDamage;
            m_hitParams.m_hit = res;
            if (res.collider.gameObject.layer == m_splashesLayer)
            {
                res.transform.SendMessage("onHit", m_hitParams, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                // Any hit not on the splash layer is the player, since the mask lets only those
                // two layers through.
                HUD_ControlsEventsHandling.Instance.AddPainIndicator(from);
                PlayerBehaviour.m_Instance.onHit(m_hitParams);
            }
            BulletTrailsManager.Instance.Shoot(m_trailType, from, res.point);
        }
        else
        {
            // On a miss, the trail runs 10 m past the aim point.
            BulletTrailsManager.Instance.Shoot(m_trailType, from, to + (to - from).normalized * 10f);
        }

        if (muzzleFlash != null)
            muzzleFlash.Flash();
        if (m_audioSource != null)
            m_audioSource.Play();
    }

    public void OnHit(HitParametersObject hitParams)
    {
        if (m_state == State.Dead)
            return;

        m_health -= hitParams.m_damage;
        if (Debug.isDebugBuild && SessionData.instance.missionType != MissionData.Type.Arcade)
            Utils.ShowEnemiesValue(transform.position, hitParams.m_damage);

        // The death is passed on once, with this gunner's audio source and the first Animation
        // found on it or its children.
        if (m_health <= 0)
        {
            m_state = State.Dead;
            DriverBehaviour.OnCrewKilled(hitParams, m_audioSource, GetComponentInChildren<Animation>());
        }
    }

    public float GetHealthPercentage()
    {
        // Returns a fraction, not a percent: 30 left of 100 gives 0.3, and damage past zero health
        // makes it negative.
        return m_health / m_healthTotal;
    }
}
