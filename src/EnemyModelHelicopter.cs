/*
 * Builds the helicopter's runtime pieces once the base model hands over the spawned model through
 * OnInstantiate. It adds a looping flight audio source on this object, a shot audio source and a
 * scaled muzzle flash on the gun dummy, caches both rocket dummies, and adds hit zones that route
 * hits to the EnemyBehaviourHelicopter on this same object. The position properties, GetGun,
 * GetModel and DoMuzzleFlash read fields filled there, so OnInstantiate must run first.
 */
using UnityEngine;

/// <summary>
/// Helicopter model: the flying sound on the enemy object, the gun (dummy_gun) with its shot sound
/// and muzzle flash, the two rocket pods (dummy_rocket1, dummy_rocket2), and the hit zones:
/// heli_collider (body, launcher hits only) and, when the model has one, pilot_collider (cabin,
/// any weapon).
/// </summary>
public class EnemyModelHelicopter : EnemyModel
{
	public EnemyModelDataHelicopter m_modelData;

	public GameObject m_hitEffectObject;
	public GameObject m_destroyedHelicopterObject;

	public AudioClip m_helicopterFlySound;
	public AudioClip m_helicopterShotSound;

	public float m_muzzleSplashScale;
	public float m_muzzleSplashTime;

	private GameObject m_model;
	private GameObject m_gun;
	private Transform m_rocketDummy1;
	private Transform m_rocketDummy2;
	private MuzzleFlash m_muzzleFlash;

	public Vector3 GunPosition
	{
		get { return m_gun.transform.position; }
	}

	public Vector3 GetRocketDummy1Position
	{
		get { return m_rocketDummy1.position; }
	}

	public Vector3 GetRocketDummy2Position
	{
		get { return m_rocketDummy2.position; }
	}

	public override EnemyModelData ModelData()
	{
		return m_modelData;
	}

	protected override void OnInstantiate(GameObject model, EnemyTypeData.ThreatStatusType threatStatus)
	{
		m_model = model;

		// The source is configured but not started: playOnAwake is off, so the loop only sounds
		// once something calls Play on it.
		AudioSource flyAudio = gameObject.AddComponent<AudioSource>();
		flyAudio.clip = m_helicopterFlySound;
		flyAudio.minDistance = 1.0f;
		flyAudio.maxDistance = 100;
		flyAudio.rolloffMode = AudioRolloffMode.Linear;
		flyAudio.playOnAwake = false;
		flyAudio.bypassEffects = true;
		// Only the flight sound loops; the gun source below plays single shots.
		flyAudio.loop = true;

		m_gun = Utils.FindTransform(transform, "dummy_gun").gameObject;
		AudioSource gunAudio = m_gun.AddComponent<AudioSource>();
		gunAudio.clip = m_helicopterShotSound;
		gunAudio.minDistance = 1.0f;
		gunAudio.maxDistance = 100;
		gunAudio.rolloffMode = AudioRolloffMode.Linear;
		gunAudio.playOnAwake = false;
		gunAudio.bypassEffects = true;

		m_rocketDummy1 = Utils.FindTransform(transform, "dummy_rocket1");
		m_rocketDummy2 = Utils.FindTransform(transform, "dummy_rocket2");

		// Parenting to the gun makes the flash follow it. The uniform scale multiplies the
		// prefab's size, so 0.5 gives half size on every axis.
		GameObject flash = (GameObject)Instantiate(EnemiesManager.Data.MuzzleFlashPrefab, m_gun.transform.position, m_gun.transform.rotation);
		flash.transform.parent = m_gun.transform;
		flash.transform.localScale = new Vector3(m_muzzleSplashScale, m_muzzleSplashScale, m_muzzleSplashScale);
		m_muzzleFlash = flash.AddComponent<MuzzleFlash>();
		// The flash length comes from the inspector value m_muzzleSplashTime.
		m_muzzleFlash.m_flashTime = m_muzzleSplashTime;

		AddHitZone(Utils.FindTransform(transform, "heli_collider"), HitParametersObject.BodyPart.Body);
		AddHitZone(Utils.FindTransform(transform, "pilot_collider"), HitParametersObject.BodyPart.Head);
	}

	/// <summary>
	/// A hidden convex mesh collider on the Enemy layer, moved with the model (kinematic body).
	/// </summary>
	private void AddHitZone(Transform zone, HitParametersObject.BodyPart bodyPart)
	{
		// Returning here lets a model without pilot_collider keep only the body zone.
		if (zone == null)
			return;
		GameObject zoneObject = zone.gameObject;
		if (zoneObject.renderer != null)
			zoneObject.renderer.enabled = false;
		MeshCollider collider = zoneObject.AddComponent<MeshCollider>();
		collider.convex = true;
		collider.tag = "Enemy";
		zoneObject.layer = LayerMask.NameToLayer("Enemy");

		EnemyTargetBehaviour target = zoneObject.AddComponent<EnemyTargetBehaviour>();
		target.bodyPart = bodyPart;
		// GetComponent looks only on this object, so the behaviour must sit beside this model
		// component.
		target.enemyBase = GetComponent<EnemyBehaviourHelicopter>();

		HitEffect hitEffect = zoneObject.AddComponent<HitEffect>();
		hitEffect.m_hitEffectPrefab = m_hitEffectObject;

		// A kinematic body ignores forces and is carried by the model's transform; gravity is off
		// as well.
		Rigidbody body = zoneObject.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
	}

	public void DoMuzzleFlash()
	{
		m_muzzleFlash.Flash();
	}

	/// <summary>
	/// Returns the assigned asset itself, not an instance of it.
	/// </summary>
	public Object GetDestroyedModel()
	{
		return m_destroyedHelicopterObject;
	}

	public GameObject GetGun()
	{
		return m_gun;
	}

	public GameObject GetModel()
	{
		return m_model;
	}
}
