/*
 * Inspector-set damage multipliers per weapon type; getCoeff returns the coefficient of the first
 * entry matching the weapon type, or 1.0, meaning unchanged damage, when no entry matches.
 */
using UnityEngine;

public class Defence : MonoBehaviour
{
    [System.Serializable]
    public class DefenceItem
    {
        public WeaponParameters.WeaponType m_weaponType;
        public float m_damageCoeff = 1.0f;
    }

    public DefenceItem[] m_parameters;

    public float getCoeff(WeaponParameters.WeaponType weaponType)
    {
        foreach (DefenceItem item in m_parameters)
        {
            if (item.m_weaponType == weaponType)
                return item.m_damageCoeff;
        }
        return 1.0f;
    }
}
