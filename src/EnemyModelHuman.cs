using UnityEngine;

/// <summary>
/// Soldier model: dresses the skeleton model with the body parts, puts the weapon in the right
/// hand with a muzzle flash, and adds the head and body hit zones that route hits to
/// EnemyBehaviourHuman. Civilians are put on the Civilian layer, all others on the Enemy layer.
/// </summary>
public class EnemyModelHuman : EnemyModel
{
	public EnemyModelDataHuman m_modelData;

	public GameObject m_hitEffectObject;

	private Animation m_animation;
	private Collider m_headCollider;
	private Collider m_bodyCollider;
	private Transform m_weapon;
	private MuzzleFlash m_muzzleFlash;

	public Animation ModelAnimation
	{
		get { return m_animation; }
	}

	public Collider HeadCollider
	{
		get { return m_headCollider; }
	}

	public Collider BodyCollider
	{
		get { return m_bodyCollider; }
	}

	/// <summary>
	/// The muzzle of the weapon (its dummy_muzzleFlash when it has one).
	/// </summary>
	public Transform Weapon
	{
		get { return m_weapon; }
	}

	public override EnemyModelData ModelData()
	{
		return m_modelData;
	}

	protected override void OnInstantiate(GameObject model, EnemyTypeData.ThreatStatusType threatStatus)
	{
		m_animation = model.animation;

		if (m_modelData.BodyParts != null)
		{
			foreach (GameObject part in m_modelData.BodyParts)
			{
				if (part == null)
					continue;
				GameObject content = (GameObject)Instantiate(part);
				Utils.ReplaceBonesByRootBones(content, model);
				content.transform.parent = model.transform;
				content.transform.localPosition = Vector3.zero;
				content.transform.localRotation = Quaternion.identity;
			}
		}

		if (m_modelData.Weapon != null)
		{
			Transform hand = Utils.FindTransform(model.transform, "Bip01 R Hand");
			GameObject weapon = (GameObject)Instantiate(m_modelData.Weapon);
			weapon.transform.parent = hand != null ? hand : model.transform;
			weapon.transform.localPosition = Vector3.zero;
			weapon.transform.localRotation = Quaternion.identity;
			Transform muzzle = Utils.FindTransform(weapon.transform, "dummy_muzzleFlash");
			m_weapon = muzzle != null ? muzzle : weapon.transform;

			if (EnemiesManager.Instance != null && EnemiesManager.Data.MuzzleFlashPrefab != null)
			{
				GameObject flash = (GameObject)Instantiate(EnemiesManager.Data.MuzzleFlashPrefab, m_weapon.position, m_weapon.rotation);
				flash.transform.parent = m_weapon;
				m_muzzleFlash = flash.AddComponent<MuzzleFlash>();
			}
		}

		m_headCollider = AddHitZone(Utils.FindTransform(model.transform, "Bip01 Head"), 0.15f, 0.36f, -0.09f, 0f,
			"Enemy Head", HitParametersObject.BodyPart.Head);
		m_bodyCollider = AddHitZone(Utils.FindTransform(model.transform, "Bip01 Spine2"), 0.28f, 0.85f, 0f, -0.03f,
			"Enemy", HitParametersObject.BodyPart.Body);

		// The parts added here join the layer as well.
		int layer = LayerMask.NameToLayer(threatStatus == EnemyTypeData.ThreatStatusType.Civilian ? "Civilian" : "Enemy");
		foreach (Transform t in GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// A capsule along the bone's local X axis, moved by the animation (kinematic body), that
	/// forwards hits to this enemy's behaviour and shows the hit effect.
	/// </summary>
	private Collider AddHitZone(Transform bone, float radius, float height, float centerX, float centerY, string tag, HitParametersObject.BodyPart bodyPart)
	{
		if (bone == null)
			return null;
		CapsuleCollider collider = bone.gameObject.AddComponent<CapsuleCollider>();
		collider.direction = 0;
		collider.radius = radius;
		collider.height = height;
		collider.center = new Vector3(centerX, centerY, 0f);
		collider.tag = tag;

		Rigidbody body = bone.gameObject.AddComponent<Rigidbody>();
		body.isKinematic = true;

		EnemyTargetBehaviour target = bone.gameObject.AddComponent<EnemyTargetBehaviour>();
		target.bodyPart = bodyPart;
		target.enemyBase = GetComponent<EnemyBehaviourHuman>();

		HitEffect hitEffect = bone.gameObject.AddComponent<HitEffect>();
		hitEffect.m_hitEffectPrefab = m_hitEffectObject;
		return collider;
	}

	public void DoMuzzleFlash()
	{
		if (m_muzzleFlash != null)
			m_muzzleFlash.Flash();
	}

	/// <summary>
	/// Turns the hit zones off, so a dead body no longer stops shots.
	/// </summary>
	public void DisableHitZones()
	{
		if (m_headCollider != null)
			m_headCollider.enabled = false;
		if (m_bodyCollider != null)
			m_bodyCollider.enabled = false;
	}
}
