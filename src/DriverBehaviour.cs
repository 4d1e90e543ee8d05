using UnityEngine;

/// <summary>
/// The jeep's driver: a target of its own (head and body zones made by EnemyModelJeep). When the
/// driver dies the jeep gets OnStopCar with the killing hit, which stops it and lets
/// EnemyBehaviourJeep blow it up a little later.
/// </summary>
public class DriverBehaviour : MonoBehaviour, IEnemyTarget
{
    public GameObject m_jeep;

    private float m_health;
    private float m_healthTotal;
    private bool m_dead;
    private AudioSource m_audioSource;

    public void SetAudioSource(AudioSource audioSource)
    {
        m_audioSource = audioSource;
    }

    public void SetHealth(float driverHealth)
    {
        m_health = m_healthTotal = driverHealth;
    }

    public bool Dead()
    {
        return m_dead;
    }

    /// <summary>
    /// Plays the driving animation when the driver model has one.
    /// </summary>
    public void DoDrive()
    {
        Animation anim = GetComponentInChildren<Animation>();
        if (anim != null && anim["drive"] != null)
            anim.CrossFade("drive");
    }

    public void OnHit(HitParametersObject hitParams)
    {
        if (m_dead)
            return;

        m_health -= hitParams.m_damage;
        if (Debug.isDebugBuild && SessionData.instance.missionType != MissionData.Type.Arcade)
            Utils.ShowEnemiesValue(transform.position, hitParams.m_damage);

        if (m_health <= 0)
        {
            m_dead = true;
            OnCrewKilled(hitParams, m_audioSource, GetComponentInChildren<Animation>());
            m_jeep.SendMessage("OnStopCar", hitParams, SendMessageOptions.DontRequireReceiver);
        }
    }

    public float GetHealthPercentage()
    {
        return m_health / m_healthTotal;
    }

    /// <summary>
    /// What the death of a jeep crew member (driver or gunner) does: it counts as a soldier kill
    /// (statistics, headshot, kill event) and plays a death sound and animation.
    /// </summary>
    public static void OnCrewKilled(HitParametersObject hitParams, AudioSource audioSource, Animation anim)
    {
        GameStatistics.addValue("kills");
        GameStatistics.addKillByWeapon(hitParams.m_weaponType);
        bool headshot = hitParams.m_bodyPart == HitParametersObject.BodyPart.Head;
        if (headshot)
            GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.Headshot);
        GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.EnemyHumanKilled);

        if (audioSource != null)
        {
            audioSource.clip = headshot ? EnemiesManager.Data.HeadshotDieSound : EnemiesManager.Data.BulletDieSound;
            audioSource.Play();
        }
        if (anim != null && anim["death"] != null)
            anim.CrossFade("death");
    }
}
