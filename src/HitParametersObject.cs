/*
 * Holds the data for one damage event as a ScriptableObject built by static factories. Both
 * raycast overloads copy the hit, damage, crit flag and source point, and take the hit point from
 * hit.point. The WeaponParameters overload stores the parameters and copies their weapon type only
 * when they are not null; otherwise the type stays at the enum default. The other raycast overload
 * sets the type directly and leaves m_weaponParameters null. The hit-less overload passes the
 * shared empty RaycastHit and a zero source point. createFromExplosion builds on it and marks the
 * hit as an area hit with a radius.
 */
using UnityEngine;

public class HitParametersObject : ScriptableObject
{
    public RaycastHit m_hit = new RaycastHit();
    public Vector3 m_damageSourcePoint = Vector3.zero;
    public float m_damage;
    public bool m_isCrit;
    public WeaponParameters.WeaponType m_weaponType;
    public Vector3 m_hitPoint;
    public float m_damageRadius;
    public bool m_isAreaHit;
    public WeaponParameters m_weaponParameters;
    
    public enum BodyPart {
        Head,
        Body
    };
    
    /// <summary>
    /// None of the factories set this field, so it stays at Head, the enum's first value, unless a
    /// caller changes it.
    /// </summary>
    public BodyPart m_bodyPart;
    
    // Helper functions
    public static RaycastHit m_emptyHit = new RaycastHit();
    
    public static HitParametersObject create(RaycastHit hit, Vector3 damageSourcePoint, float damage, bool isCrit, WeaponParameters weaponParameters) {
        HitParametersObject obj = ScriptableObject.CreateInstance<HitParametersObject>();
        
        // WeaponType
        obj.m_weaponParameters = weaponParameters;
        // Uses Unity's object truth test, so null or destroyed parameters leave m_weaponType at
        // its default.
        if (weaponParameters)
        {
            obj.m_weaponType = weaponParameters.m_weaponType;
        }
        
        // Set members
        obj.m_damage = damage;
        obj.m_hit = hit;
        obj.m_isCrit = isCrit;
        obj.m_isAreaHit = false;
        
        // Hit point
        obj.m_hitPoint = hit.point;
        obj.m_damageSourcePoint = damageSourcePoint;
        
        return obj;
    }
    
    public static HitParametersObject create(RaycastHit hit, Vector3 damageSourcePoint, float damage, bool isCrit, WeaponParameters.WeaponType weaponType) {
        HitParametersObject obj = ScriptableObject.CreateInstance<HitParametersObject>();
        
        // WeaponType
        obj.m_weaponType = weaponType;
        
        // Set members
        obj.m_damage = damage;
        obj.m_hit = hit;
        obj.m_isCrit = isCrit;
        obj.m_isAreaHit = false;
        
        // Hit point
        obj.m_hitPoint = hit.point;
        obj.m_damageSourcePoint = damageSourcePoint;
        
        return obj;
    }

    /// <summary>
    /// Because the hit is the shared empty RaycastHit, m_hitPoint comes out as the default point of
    /// that hit.
    /// </summary>
    public static HitParametersObject create(float damage, bool isCrit, WeaponParameters.WeaponType weaponType) {
        return create(m_emptyHit, Vector3.zero, damage, isCrit, weaponType);
    }
    
    /// <summary>
    /// The source point replaces the zero set by create and is the center the radius applies to.
    /// </summary>
    public static HitParametersObject createFromExplosion(Vector3 damageSourcePoint, float damage, bool isCrit, float damageRadius, WeaponParameters.WeaponType weaponType) {
        HitParametersObject obj = create(damage, isCrit, weaponType);
        obj.m_damageSourcePoint = damageSourcePoint;
        obj.m_damageRadius = damageRadius;
        obj.m_isCrit = isCrit;
		obj.m_isAreaHit = true;
        
        return obj;
    }
}
