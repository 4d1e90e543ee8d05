/*
 * A destructible object with health. It blows up when damage brings its health to 0, or when an
 * optional lifetime timer runs out. onHit scales incoming damage by a Defence component when there
 * is one. explode spawns the explosion template and a random burnt replacement, notifies a
 * listener or the object itself, and then destroys either the object or its whole root.
 */
using UnityEngine;
using System.Collections;

public class Explosive : MonoBehaviour
{
    public GameObject m_explosionTemplate;
    /// <summary>
    /// Also read by Explosion, which subtracts it from its own damage.
    /// </summary>
    public float m_health = 1f;
    public GameObject[] m_burntObjects;
    public string m_burntObjectAnim;
    public float m_deathObjectLiveTime = 0f;
    public bool m_detachChildren = true;
    public bool m_destroyRoot = false;
    private float m_lastDamage;
    private Defence m_defenceObject;
    public GameObject m_listener = null;
    /// <summary>
    /// A negative value means no timer; 0 or more starts explodeByTimer in Start.
    /// </summary>
    public float m_lifeTime = -1f;

    public float lastDamage
    {
        get
        {
            return m_lastDamage;
        }
    }

    private void Awake()
    {
        m_defenceObject = gameObject.GetComponent<Defence>();
    }

    private void Start()
    {
        if (m_lifeTime >= 0)
            StartCoroutine(explodeByTimer(m_lifeTime));
    }

    private IEnumerator explodeByTimer(float time)
    {
        yield return new WaitForSeconds(time);

        // When a listener is set, it is told instead of the object itself.
        if (m_listener)
        {
            m_listener.SendMessage("OnAutoDestruct", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            gameObject.SendMessage("OnAutoDestruct", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        explode();
    }

    private void Update()
    {

    }

    public void onHit(HitParametersObject hitParams)
    {
        // Hits after health reaches 0 are ignored, so explode is triggered from here only once.
        if (m_health <= 0)
            return;

        float damage = hitParams.m_damage;
        if (m_defenceObject)
            damage *= m_defenceObject.getCoeff(hitParams.m_weaponType);

        m_health -= damage;
        m_lastDamage = damage;

        if (m_health <= 0)
        {
            explode();
        }
    }

    public void explode()
    {
        enabled = false;
        // Makes m_lastDamage the health the final hit actually removed: health 5 hit for 8 leaves
        // -3 with lastDamage 8, and 8 + (-3) = 5. On a timer explosion, the remaining health is
        // added to the previous value.
        m_lastDamage += m_health;
        m_health = 0;

        Vector3 expPos = transform.position;
        // Uses the collider's position, offset by the BoxCollider's center when there is one, so
        // the blast starts at the collision volume.
        if (gameObject.collider)
        {
            expPos = gameObject.collider.transform.position;
            BoxCollider coll = gameObject.GetComponent<BoxCollider>();
            if (coll != null)
            {
                expPos = gameObject.collider.transform.position + coll.center;
            }
        }

        if (m_explosionTemplate)
        {
            // Uses the template's own rotation, not this object's.
            Instantiate(m_explosionTemplate, expPos, m_explosionTemplate.transform.rotation);
        }

        if (m_burntObjects != null && m_burntObjects.Length > 0)
        {
            int index = Random.Range(0, m_burntObjects.Length);
            GameObject burntObject = (GameObject)Instantiate(m_burntObjects[index], transform.position, transform.rotation);
            // Burnt remains take the same parent so they stay in the same hierarchy, unless that
            // hierarchy is destroyed below with the root.
            burntObject.transform.parent = m_destroyRoot ? null : transform.parent;

            if (burntObject.animation != null && m_burntObjectAnim != null && m_burntObjectAnim.Length > 0)
            {
                burntObject.animation.Play(m_burntObjectAnim);
            }
            // Detaching lets the children survive the Destroy below.
            if (m_detachChildren)
                transform.DetachChildren();

            if (m_deathObjectLiveTime > 0)
                Destroy(burntObject.gameObject, m_deathObjectLiveTime);
        }

        if (m_listener)
        {
            // With RequireReceiver, Unity logs an error if the listener has no OnExplode handler;
            // the fallback to self uses DontRequireReceiver.
            m_listener.SendMessage("OnExplode", gameObject, SendMessageOptions.RequireReceiver);
        }
        else
        {
            gameObject.SendMessage("OnExplode", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        // m_destroyRoot removes the whole hierarchy this object sits in.
        if (m_destroyRoot)
        {
            Destroy(transform.root.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
