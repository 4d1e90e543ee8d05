/*
 * Marks a collider as part of an enemy. Hits on it are stamped with its body part and forwarded to
 * enemyBase, and ShowHealth updates the HUD's enemy health bar.
 */
using UnityEngine;

public class EnemyTargetBehaviour : MonoBehaviour
{
    private const float m_offsetY = 25f;

    public HitParametersObject.BodyPart bodyPart;
    public IEnemyTarget enemyBase;

    private Vector3 m_enemyHeadScreenPos;

    private Defence m_defence;
    private bool m_showHealthBar = true;

    void Start()
    {
        m_defence = GetComponent<Defence>();
    }

    public void onHit(HitParametersObject hitParams)
    {
        if (enemyBase != null)
        {
            // Overwrites the body part so the receiver knows which collider took the hit. With no
            // enemyBase set, the hit is dropped.
            hitParams.m_bodyPart = bodyPart;
            enemyBase.OnHit(hitParams);
        }
    }

    /// <summary>
    /// With a Defence component, the bar shows only when the player's current weapon type matches a
    /// non-null entry in its parameters; without Defence it always shows. The value is set first,
    /// then a health of zero or less hides the bar.
    /// </summary>
    public void ShowHealth()
    {
        if (enemyBase != null)
        {
            if (m_defence != null)
            {
                m_showHealthBar = false;
                for (int i = 0; i < m_defence.m_parameters.Length; i++)
                {
                    if (m_defence.m_parameters[i] != null && PlayerBehaviour.m_Instance.getCurrentWeapon().getCurrentParams.m_weaponType == m_defence.m_parameters[i].m_weaponType )
                    {
                        m_showHealthBar = true;
                        break;
                    }
                }
            }
            else
            {
                m_showHealthBar = true;
            }

            if (m_showHealthBar)
            {
                float percentage = enemyBase.GetHealthPercentage();
                HUD_ControlsEventsHandling.Instance.SetEnemyHealthBarValue(percentage);
                if (percentage > 0)
                {
                    HUD_ControlsEventsHandling.Instance.ShowEnemyHealthBar();
                }
                else
                {
                    HUD_ControlsEventsHandling.Instance.HideEnemyHealthBar();
                }
            }
        }
    }
}
