/*
 * Keeps one pool of trail objects per weapon id string and plays a trail for that weapon on
 * request. The lazily created instance builds its own object and a root for the trails.
 * addPlayerTrail fills a pool of 20 inactive trails for a new weapon id. Shoot finds a free trail
 * round-robin from the slot after the last one used and calls Blink with a straight path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerTrailsManager : MonoBehaviour
{
	/// <summary>
	/// One weapon's pool, plus the slot where its next free-trail search starts.
	/// </summary>
	private class Trail
	{
		public int                  m_currentIdx = 0;
		public List<BulletTrail>	m_objects = new List<BulletTrail>();
	}

    private GameObject                  m_trailsRoot = null;
    
    private static PlayerTrailsManager	m_Instance = null;
    private int                         m_maximumTrailsCount = 20;
    
    private Hashtable                   m_trails  = new Hashtable();

	public static PlayerTrailsManager instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject managerObject = new GameObject ("PlayerTrailsManager");
				m_Instance = managerObject.AddComponent<PlayerTrailsManager>();
                // Every pooled trail is parented under this root.
                m_Instance.m_trailsRoot = new GameObject("PlayersTrails");
 			}
			return m_Instance;
		} // get
	} //instance


    public void addPlayerTrail(string weaponId, GameObject prefab)
    {
        // A weapon id already registered keeps its first pool; a null prefab adds nothing.
        if (m_trails.ContainsKey(weaponId) || prefab == null)
            return;
        
        Trail trail = new Trail();
        
        for (int i = 0; i < m_maximumTrailsCount; i++)
        {
            GameObject trailInstance = (GameObject)Instantiate(prefab);
            trailInstance.transform.parent = m_trailsRoot.transform;
            trail.m_objects.Add(trailInstance.GetComponent<BulletTrail>());
            
            trailInstance.active = false;
        }
        
        m_trails.Add(weaponId, trail);
    }

    /// <summary>
    /// Wrap-around scan of at most m_maximumTrailsCount slots that returns -1 when all are active;
    /// the key must already be registered.
    /// </summary>
    private int FindFirstAvailableTrailID(string key, int currentTrailID)
    {
        for (int i = 0; i < m_maximumTrailsCount; ++i)
        {
            if (currentTrailID >= m_maximumTrailsCount)
                currentTrailID = 0;
            
            if (getTrail(key).m_objects[currentTrailID].gameObject.active == false)
                return currentTrailID;
            
            currentTrailID++;
        }
        
        return -1;
    }

	private Trail getTrail(string key)
	{
		// Hashtable indexing gives null for an unknown key, which Shoot checks.
		return (Trail)m_trails[key];
	}

    public void Shoot(string weaponId, Vector3 shootFrom, Vector3 shootTo)
    {
		Trail trail = getTrail(weaponId);
		if (trail == null)
			return;
		
        int currentTrailID = FindFirstAvailableTrailID(weaponId, trail.m_currentIdx);

        if (currentTrailID < 0)
            return;

        // shootFrom also serves as the middle point, so the path is straight.
        trail.m_objects[currentTrailID].Blink(shootFrom, shootFrom, shootTo);
        trail.m_currentIdx = currentTrailID + 1;
    }
}
