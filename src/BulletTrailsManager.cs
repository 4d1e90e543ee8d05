/*
 * Keeps one pool of trail objects per trail type and plays a trail on request. The lazily built
 * Instance comes from a Resources prefab, and Awake fills each type's pool from its assigned
 * prefab. Shoot picks a free trail of that type, searching round-robin from the slot after the
 * last one used, and calls its Blink. A trail counts as free when its object is inactive, which
 * the trails arrange themselves when their effect ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletTrailsManager : MonoBehaviour 
{

    /// <summary>
    /// Values from 0 up to COUNT index the per-type arrays; NONE is -1 and is not a valid index.
    /// </summary>
    public enum ETrailType
    {
        NONE = -1,
        TRAIL_ASSAULT = 0,
        TRAIL_FLYING_01,
        TRAIL_SNIPER,
        TRAIL_SELF_GUIDED,
        TRAIL_FLYING_02,
        COUNT
    };

    private static BulletTrailsManager m_Instance;

    public int m_maximumTrailsCount = 10;
    public GameObject m_trailAssaultPrefab;
    public GameObject m_trailFlyingPrefab;
    public GameObject m_trailSniperPrefab;
    public GameObject m_trailSelfGuidedPrefab;
    public GameObject m_trailFlying02Prefab;

    /// <summary>
    /// One prefab per type, filled in Awake.
    /// </summary>
    private GameObject [] m_trailsPrefabs = new GameObject [(int)ETrailType.COUNT];
    /// <summary>
    /// For each type, the slot where the next free-trail search starts.
    /// </summary>
    private int	[] m_possibleAvailableTrailID = new int [(int)ETrailType.COUNT];

    /// <summary>
    /// Stays null for any type whose prefab is not assigned.
    /// </summary>
    protected List<BulletTrail>	[] m_trailGroups = new List<BulletTrail> [(int)ETrailType.COUNT];

    public static BulletTrailsManager Instance
    {
        get
        {
            // If the Resources prefab is missing, or the instantiated object has no
            // BulletTrailsManager, this returns null and tries again on the next call.
            if (m_Instance == null)
            {
                Object prefab = Resources.Load("BulletTrailsManager");
                if (prefab != null)
                {
                    // The manager goes under an existing Managers object, or under one created
                    // here.
                    GameObject managers = GameObject.Find("Managers");
                    if (managers == null)
                    {
                        managers = new GameObject("Managers");
                    }

                    GameObject managerObject = Instantiate(prefab) as GameObject;
                    if (managerObject != null)
                    {
                        m_Instance = managerObject.GetComponent<BulletTrailsManager>();
                        managerObject.transform.parent = managers.transform;
                    }//if
                }//if
            }//if
            return m_Instance;
        }//Instance

    }//BulletTrailsManager.Instance


    /// <summary>
    /// Maps the four known names to types; any other string, null included, gives NONE.
    /// TRAIL_SELF_GUIDED has no name here.
    /// </summary>
    public static BulletTrailsManager.ETrailType TrailTypeFromString (string str)
    {
        BulletTrailsManager.ETrailType trailType = ETrailType.NONE;

        switch (str)
        {
            case "Assault":
                trailType = ETrailType.TRAIL_ASSAULT;
                break;
            case "Sniper":
                trailType = ETrailType.TRAIL_SNIPER;
                break;
            case "Flying":
                trailType = ETrailType.TRAIL_FLYING_01;
                break;
            case "Flying_02":
                trailType = ETrailType.TRAIL_FLYING_02;
                break;
        }

        return trailType;
    }
    
    void Awake()
    {	
        // Each prefab goes in the slot of its ETrailType value.
        m_trailsPrefabs[(int)ETrailType.TRAIL_ASSAULT] = m_trailAssaultPrefab;
        m_trailsPrefabs[(int)ETrailType.TRAIL_FLYING_01] = m_trailFlyingPrefab;
        m_trailsPrefabs[(int)ETrailType.TRAIL_SNIPER] = m_trailSniperPrefab;
        m_trailsPrefabs[(int)ETrailType.TRAIL_SELF_GUIDED] = m_trailSelfGuidedPrefab;
        m_trailsPrefabs[(int)ETrailType.TRAIL_FLYING_02] = m_trailFlying02Prefab;

        GameObject trailsRoot = new GameObject("BulletTrails");
        for (int i = 0; i < m_trailGroups.Length; ++i)
        {
            // Types without a prefab get no pool, so Shoot must only be called with types whose
            // prefab is set.
            if (m_trailsPrefabs[i] == null)
                continue;

            m_trailGroups[i] = new List<BulletTrail>();

            for (int j = 0; j < m_maximumTrailsCount; j++)
            {
                GameObject trail = (GameObject)Instantiate(m_trailsPrefabs[i]);
                trail.transform.parent = trailsRoot.transform;
                m_trailGroups[i].Add(trail.GetComponent<BulletTrail>());
                // Deactivated so the search treats it as free.
                trail.active = false;
            }

            m_possibleAvailableTrailID[i] = 0;
        }
    }

    /// <summary>
    /// Wrap-around scan of at most m_maximumTrailsCount slots starting at currentTrailID; returns
    /// -1 when every trail of the type is active.
    /// </summary>
    private int FindFirstAvailableTrailID(ETrailType type, int currentTrailID)
    {
        for (int i = 0; i < m_maximumTrailsCount; ++i)
        {
            if (currentTrailID >= m_maximumTrailsCount)
                currentTrailID = 0;

            if (m_trailGroups[(int)type][currentTrailID].gameObject.active == false)
                return currentTrailID;

            currentTrailID++;
        }

        return -1;
    }

    public void Shoot(ETrailType type, Vector3 shootFrom, Vector3 shootTo)
    {
        int currentTrailID = FindFirstAvailableTrailID(type, m_possibleAvailableTrailID[(int)type]);

        if (currentTrailID < 0)
            return;

        // Passing shootFrom as the middle point puts all three points on one line, so a curved
        // trail type draws a straight path.
        m_trailGroups[(int)type][currentTrailID].Blink(shootFrom, shootFrom, shootTo);
        m_possibleAvailableTrailID[(int)type] = currentTrailID + 1;
    }

    /// <summary>
    /// Three-point overload for trails that bend through secondPoint, such as the spline trail.
    /// </summary>
    public void Shoot(ETrailType type, Vector3 firstPoint, Vector3 secondPoint, Vector3 lastPoint)
    {
        int currentTrailID = FindFirstAvailableTrailID(type, m_possibleAvailableTrailID[(int)type]);

        if (currentTrailID < 0)
            return;

        m_trailGroups[(int)type][currentTrailID].Blink(firstPoint, secondPoint, lastPoint);
        m_possibleAvailableTrailID[(int)type] = currentTrailID + 1;
    }
}
