/*
 * Owns a fixed pool of shells created in Awake and ejects one from its own transform on each
 * Shoot. A shell is free when its object is inactive. The search starts at the slot after the last
 * one used and wraps around; a Shoot with no free shell does nothing.
 */
using UnityEngine;

public class BulletShellsEmitter : MonoBehaviour 
{
    public GameObject m_bulletShell;
    public int m_maxShellsCount;
    public float m_bulletLifeTime;
    public float m_bulletSpeedVert;
    public float m_bulletSpeedRand;

    private BulletShell[] m_shells;
    private int m_possibleAvailableShellID;

    private Transform m_transform;

	void Awake () 
    {
        m_transform = transform;

        m_shells = new BulletShell [m_maxShellsCount];

        GameObject shellsParent = new GameObject();
        shellsParent.name = "Shells";

        for (int i = 0; i < m_maxShellsCount; ++i)
        {
            BulletShell shell = ((GameObject)Instantiate(m_bulletShell)).GetComponent<BulletShell>();
            shell.SetParams(m_bulletLifeTime, m_bulletSpeedVert, m_bulletSpeedRand);
            shell.transform.parent = shellsParent.transform;
            m_shells[i] = shell;
        }

        m_possibleAvailableShellID = 0;
	}

    /// <summary>
    /// Scans at most m_maxShellsCount slots, wrapping past the end to 0. Example: with 4 shells,
    /// start 3, shell 3 active and shell 0 free, it checks 3, wraps and returns 0. Returns -1 when
    /// every shell is active or the pool is empty.
    /// </summary>
    private int FindFirstAvailableShellID(int currentShellID)
    {
        for (int i = 0; i < m_maxShellsCount; ++i)
        {
            if (currentShellID >= m_maxShellsCount)
                currentShellID = 0;

            if(m_shells[currentShellID].gameObject.active == false)
                return currentShellID;

            currentShellID++;
        }

        return -1;
    }

    public void Shoot()
    {
        int currentShellID = FindFirstAvailableShellID(m_possibleAvailableShellID);

        if (currentShellID < 0)
            return;

        m_shells[currentShellID].Fly(m_transform);
        // This may equal m_maxShellsCount; the next search wraps it to 0.
        m_possibleAvailableShellID = currentShellID + 1;
    }
}
