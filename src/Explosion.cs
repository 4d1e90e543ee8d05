/*
 * A damage sphere that grows after it spawns. Awake sets up a trigger SphereCollider at a tenth of
 * DamageRadius, and LateUpdate widens it to DamageRadius over m_timeToMaxRadius seconds.
 * OnTriggerEnter sorts what it touches: enemies are queued, objects on layer 10 and supply drops
 * are hit at once, and the player is noted. Any Explosive among the objects hit at once absorbs
 * part of the damage. LateUpdate then deals the remaining damage plus the absorbed bonus to the
 * queued targets, hits the player at most once, and disables the component once the sphere is full
 * size.
 */
using UnityEngine;
using System.Collections;

public class Explosion : MonoBehaviour
{
    public float DamageRadius = 5f;
    public bool m_ignoreEnemies = false;
    private float m_radiusIncreasingTime = 0.0f;
    /// <summary>
    /// DamageRadius / 10, set in Awake; for example, 5 gives 0.5.
    /// </summary>
    private float m_minRadius;

    private float m_timeToMaxRadius = 0.3f;
    public bool m_isCrit = false;
    public bool m_alignToCamera = false;

    /// <summary>
    /// Sent with every hit; Explosive, for one, uses it to look up its defence coefficient.
    /// </summary>
    private WeaponParameters.WeaponType m_weaponType = WeaponParameters.WeaponType.Launcher;

    public AudioSource m_soundPrefab;
    private AudioSource m_sound;
    public bool m_canDamagePlayer = true;

    private SphereCollider m_sphereCollider;
    /// <summary>
    /// Shrinks as explosives absorb it; once it is 0 the sphere no longer grows step by step.
    /// </summary>
    private float m_explosionDamage = 30.0f;
    private float m_additionalDamage = 0.0f;
    public float m_coeffForDamageFromCover = 0.2f;

    private PlayerBehaviour m_player;
    private int m_playerLayer = 0;

    private bool m_isPlayerDamaged = false;
    /// <summary>
    /// Enemies touched since the last LateUpdate; the list is cleared after each damage pass.
    /// </summary>
    private ArrayList m_enemies = new ArrayList();

    public bool m_disableOnAwake;

    public void SetDamage(float damage)
    {
        m_explosionDamage = damage;
    }

    public AudioSource SoundPrefab
    {
        set
        {
            m_soundPrefab = value;
        }
    }

    private void Awake()
    {
        if(m_soundPrefab != null)
        {
            m_sound = (AudioSource) Instantiate(m_soundPrefab);
            m_sound.transform.parent = transform;
            m_sound.transform.localPosition = Vector3.zero;
        }

        m_playerLayer = LayerMask.NameToLayer("Player");

        m_minRadius = DamageRadius / 10f;
        m_sphereCollider = gameObject.GetComponent<SphereCollider>();
        if (m_sphereCollider == null)
        {
            m_sphereCollider = gameObject.AddComponent<SphereCollider>();
        }

        gameObject.layer = LayerMask.NameToLayer("Explosion");

        m_sphereCollider.isTrigger = true;
        m_sphereCollider.center = new Vector3(0f, 0f, 0f);
        m_sphereCollider.radius = m_minRadius;

        // Trigger contacts are only reported when one side has a Rigidbody, so adding one here
        // lets the sphere detect colliders without one; gravity is off so the explosion stays in
        // place.
        if (!gameObject.rigidbody)
        {
            gameObject.AddComponent<Rigidbody>();
            gameObject.rigidbody.useGravity = false;
        }

        if (TutorialManager.enabled)
            TutorialManager.blasted = true;

        // This runs after the setup above, so a disabled explosion is already configured when it
        // is activated later.
        if (m_disableOnAwake)
            gameObject.SetActiveRecursively(false);
    }//Awake

    private void OnTriggerEnter(Collider coll)
    {
        // Enemy and car contacts are only queued here; they take damage in the next LateUpdate,
        // using the damage left after any absorption.
        if (!m_ignoreEnemies && (coll.gameObject.tag.Equals("Enemy") || coll.gameObject.tag.Equals("CarCollider")))
        {
            m_enemies.Add(coll.gameObject);
        }
        else if ((coll.gameObject.layer == 10 && m_explosionDamage > 0) || coll.gameObject.tag.Equals("SupplyDrop"))
        {
			Explosive expl = coll.gameObject.GetComponent<Explosive>();
			float damageBeforeReduction = m_explosionDamage;
            if (expl)
			{
				// An explosive absorbs damage equal to its health. The explosion loses that much,
				// and a share (0.2 by default) comes back as extra damage, summed over the
				// explosives. Example: damage 30 with health 10 leaves 20, plus 2 extra.
				m_explosionDamage -= expl.m_health;
				if (m_explosionDamage < 0)
					m_explosionDamage = 0;
				m_additionalDamage += (damageBeforeReduction - m_explosionDamage) * m_coeffForDamageFromCover;
			}

			// These objects are hit with the damage as it was before their own absorption.
			coll.gameObject.SendMessage("onHit", HitParametersObject.createFromExplosion(transform.position, damageBeforeReduction, m_isCrit, DamageRadius, m_weaponType), SendMessageOptions.DontRequireReceiver);
        }
        else if (coll.gameObject.layer == m_playerLayer && m_canDamagePlayer && !m_isPlayerDamaged)
        {
            // Only the reference is kept here; the damage is applied once in LateUpdate, guarded
            // by m_isPlayerDamaged.
            m_player = PlayerBehaviour.m_Instance;
        }
    }//OnTriggerEnter

    private void LateUpdate()
    {
		// Runs before the radius update, so contacts reported in this frame's physics step are
		// damaged now; nothing is dealt once both damage terms are 0.
		if (m_explosionDamage + m_additionalDamage > 0)
		{
	        if (m_player)
	        {
				m_player.onHit(HitParametersObject.create(m_explosionDamage + m_additionalDamage, m_isCrit, m_weaponType));
	            m_player = null;
	            m_isPlayerDamaged = true;
	        }

	        if (m_enemies.Count > 0)
	        {
	            foreach (GameObject enemy in m_enemies)
	            {
					enemy.SendMessage("onHit", HitParametersObject.createFromExplosion(transform.position, m_explosionDamage + m_additionalDamage, m_isCrit, DamageRadius, m_weaponType), SendMessageOptions.DontRequireReceiver);
	            }
	            m_enemies.Clear();
	        }
        }
        if (m_radiusIncreasingTime >= m_timeToMaxRadius)
        {
            enabled = false;
            return;
        }
        else
        {
            // While damage remains, the sphere grows with time; the clamp keeps the lerp fraction
            // at most 1.
            if (m_explosionDamage > 0.0f)
            {
                m_radiusIncreasingTime += Time.deltaTime;
                if (m_radiusIncreasingTime > m_timeToMaxRadius)
                    m_radiusIncreasingTime = m_timeToMaxRadius;
            }
            else
            {
                // When the damage is fully absorbed, the sphere jumps to full size at once, and
                // the next LateUpdate disables the component.
                m_radiusIncreasingTime = m_timeToMaxRadius;
            }
            // Example: DamageRadius 5 at 0.15 s of 0.3 s gives Lerp(0.5, 5, 0.5) = 2.75.
            m_sphereCollider.radius = Mathf.Lerp(m_minRadius, DamageRadius, m_radiusIncreasingTime / m_timeToMaxRadius);
        }
    }//LateUpdate()
	
	void Start()
	{
		if (m_alignToCamera)
			transform.LookAt(Camera.main.transform, Vector3.up);
        
        // Notifies the main camera; no error is raised if nothing on the camera handles the
        // message.
        Camera.main.SendMessage("Explosion", SendMessageOptions.DontRequireReceiver);
        if (m_sound)
        {
            m_sound.Play();
        }
	}
}
