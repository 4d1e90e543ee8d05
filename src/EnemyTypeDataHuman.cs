/*
 * Human enemy type: on-foot movement, scale, cover and wound reactions, weapon, grenade and timing
 * settings, each exposed read-only. The laser-pointer settings come only from the constructor or
 * the asset, because AppendFromXML does not read them. InitComponents scales the new GameObject
 * and adds a configured behaviour, a 3D audio source, the instance component and the model. The
 * model gets this type's model data and the manager's hit effect. AppendFromXML layers the human
 * XML overrides on top of the base ones.
 */
using System.Xml;
using UnityEngine;

public class EnemyTypeDataHuman : EnemyTypeData
{
	public EnemyModelDataHuman m_model;

	/// <summary>
	/// The constructor sets no default, so this stays at the enum's zero value unless the asset or
	/// the "target_distance" attribute sets it.
	/// </summary>
	public NavigationNode.NodeDistanceType m_targetDistance;

	public float m_scale;

	public bool m_changePositions;

	public float m_changePositionsTime;

	public bool m_allowCovers;

	public bool m_coverWhenWounded;

	public bool m_runWhenWounded;

	public bool m_shootDuringPassPoints;

	public float m_runSpeed;

	public float m_shotDamage;

	public int m_shotsCount;

	public int m_clipSize;

	public float m_bulletsPerSecond;

	public float m_grenadeProbability;

	public float m_grenadeDamage;

	public float m_rocketFlyTime;

	public float m_aimDuration;

	public float m_checkDuration;

	public float m_reloadDuration;

	public float m_coverEnterDuration;

	public float m_coverReloadDuration;

	public float m_coverHideDuration;

	public float m_coverExitDuration;

	/// <summary>
	/// Minimum and maximum shooting offsets as x/y pairs; XML can override each of the four
	/// components separately.
	/// </summary>
	public Vector2 m_shootingDeltaMin;

	public Vector2 m_shootingDeltaMax;

	public bool m_hasLaserPointer;

	public Material m_laserPointerMaterial;

	public float m_laserPointerStartWidth;

	public float m_laserPointerEndWidth;

	public float m_laserPointerTimeToPlayer;

	public float m_laserPointerTimeToFlash;

	public float m_laserPointerFlashDuration;

	public float m_laserPointerMaxDeltaX;

	public float m_laserPointerMaxDeltaY;

	public float m_laserPointerMinMovingTime;

	public float m_laserPointerMaxMovingTime;

	public AudioClip m_soundMiss;

	public float m_woundRecoverDuration;

	public NavigationNode.NodeDistanceType TargetDistance
	{
		get
		{
			return this.m_targetDistance;
		}
	}

	public float Scale
	{
		get
		{
			return this.m_scale;
		}
	}

	public bool ChangePositions
	{
		get
		{
			return this.m_changePositions;
		}
	}

	public float ChangePositionsTime
	{
		get
		{
			return this.m_changePositionsTime;
		}
	}

	public bool AllowCovers
	{
		get
		{
			return this.m_allowCovers;
		}
	}

	public bool CoverWhenWounded
	{
		get
		{
			return this.m_coverWhenWounded;
		}
	}

	public bool RunWhenWounded
	{
		get
		{
			return this.m_runWhenWounded;
		}
	}

	public bool ShootDuringPassPoints
	{
		get
		{
			return this.m_shootDuringPassPoints;
		}
	}

	public float RunSpeed
	{
		get
		{
			return this.m_runSpeed;
		}
	}

	public float ShotDamage
	{
		get
		{
			return this.m_shotDamage;
		}
	}

	public int ShotsCount
	{
		get
		{
			return this.m_shotsCount;
		}
	}

	public int ClipSize
	{
		get
		{
			return this.m_clipSize;
		}
	}

	public float BulletsPerSecond
	{
		get
		{
			return this.m_bulletsPerSecond;
		}
	}

	public float GrenadeProbability
	{
		get
		{
			return this.m_grenadeProbability;
		}
	}

	public float GrenadeDamage
	{
		get
		{
			return this.m_grenadeDamage;
		}
	}

	public float RocketFlyTime
	{
		get
		{
			return this.m_rocketFlyTime;
		}
	}

	public float AimDuration
	{
		get
		{
			return this.m_aimDuration;
		}
	}

	public float CheckDuration
	{
		get
		{
			return this.m_checkDuration;
		}
	}

	public float ReloadDuration
	{
		get
		{
			return this.m_reloadDuration;
		}
	}

	public float CoverEnterDuration
	{
		get
		{
			return this.m_coverEnterDuration;
		}
	}

	public float CoverReloadDuration
	{
		get
		{
			return this.m_coverReloadDuration;
		}
	}

	public float CoverHideDuration
	{
		get
		{
			return this.m_coverHideDuration;
		}
	}

	public float CoverExitDuration
	{
		get
		{
			return this.m_coverExitDuration;
		}
	}

	public Vector2 ShootingDeltaMin
	{
		get
		{
			return this.m_shootingDeltaMin;
		}
	}

	public Vector2 ShootingDeltaMax
	{
		get
		{
			return this.m_shootingDeltaMax;
		}
	}

	public AudioClip SoundMiss
	{
		get
		{
			return this.m_soundMiss;
		}
	}

	public float WoundRecoverDuration
	{
		get
		{
			return this.m_woundRecoverDuration;
		}
	}

	/// <summary>
	/// Defaults for a newly created asset. Values saved in the asset replace them when loaded, and
	/// XML can override most of them later, in Create.
	/// </summary>
	public EnemyTypeDataHuman()
	{
		this.m_scale = 1f;
		this.m_hasLaserPointer = false;
		this.m_laserPointerStartWidth = 0.1f;
		this.m_laserPointerEndWidth = 0.1f;
		this.m_laserPointerTimeToPlayer = 2f;
		this.m_laserPointerTimeToFlash = 1f;
		this.m_laserPointerFlashDuration = 1f;
		this.m_laserPointerMaxDeltaX = 2f;
		this.m_laserPointerMaxDeltaY = 1f;
		this.m_laserPointerMinMovingTime = 1f;
		this.m_laserPointerMaxMovingTime = 2f;
		this.m_runSpeed = 4f;
		this.m_health = 10f;
		this.m_shotDamage = 1f;
		this.m_shotsCount = 20;
		this.m_clipSize = 20;
		this.m_bulletsPerSecond = 5f;
		this.m_grenadeProbability = 0.22f;
		this.m_grenadeDamage = 10f;
		this.m_rocketFlyTime = 1f;
		this.m_changePositions = false;
		this.m_changePositionsTime = 8f;
		this.m_allowCovers = false;
		this.m_coverWhenWounded = false;
		this.m_runWhenWounded = false;
		this.m_aimDuration = 0.5f;
		this.m_checkDuration = 1f;
		this.m_reloadDuration = 2f;
		this.m_coverEnterDuration = 1f;
		this.m_coverReloadDuration = 2f;
		this.m_coverHideDuration = 1f;
		this.m_coverExitDuration = 1f;
		this.m_shootingDeltaMin = new Vector2(0.1f, 0.05f);
		this.m_shootingDeltaMax = new Vector2(0.3f, 0.1f);
		this.m_woundRecoverDuration = 0.5f;
	}

	public override EnemyModelData Model()
	{
		return this.m_model;
	}

	public override EnemyTypeData.eMoveType MoveType()
	{
		return EnemyTypeData.eMoveType.OnFoot;
	}

	public override GameplayManager.GameEvent DeathEvent()
	{
		return GameplayManager.GameEvent.EnemyHumanKilled;
	}

	/// <summary>
	/// Runs after AppendFromXML in Create, so m_scale already includes any XML override; a scale of
	/// 1.5 gives a localScale of (1.5, 1.5, 1.5).
	/// </summary>
	protected override void InitComponents(GameObject enemy, EnemiesManager em)
	{
		enemy.transform.localScale = Vector3.one * this.m_scale;
		EnemyBehaviourHuman enemyBehaviourHuman = enemy.AddComponent<EnemyBehaviourHuman>();
		// The behaviour's lay time, rotation time and grenade throw range are fixed here, not
		// taken from the asset or XML.
		enemyBehaviourHuman.m_layAfterDeathTime = 1f;
		enemyBehaviourHuman.m_rotationTime = 0.3f;
		enemyBehaviourHuman.minThrowGrenadeDist = 10f;
		enemyBehaviourHuman.maxThrowGrenadeDist = 30f;
		// With linear rolloff the sound is at full volume within 1 unit and fades to silence at
		// 60. playOnAwake is off, so nothing plays until code starts it, and audio effects are
		// bypassed.
		AudioSource audioSource = enemy.AddComponent<AudioSource>();
		audioSource.minDistance = 1f;
		audioSource.maxDistance = 60f;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.playOnAwake = false;
		audioSource.bypassEffects = true;
		enemy.AddComponent<EnemyInstanceHuman>();
		EnemyModelHuman enemyModelHuman = enemy.AddComponent<EnemyModelHuman>();
		// These are assigned after AddComponent returns, so the model has its data and hit effect
		// by the time Create calls Instantiate on it.
		enemyModelHuman.m_modelData = this.m_model;
		enemyModelHuman.m_hitEffectObject = em.m_humanHitEffectPrefab;
	}

	/// <summary>
	/// Base attributes are read first, then the human ones, and any missing attribute keeps the
	/// constructor or asset value. For booleans only "1" or "yes" count as true, and integer counts
	/// are rounded from floats.
	/// </summary>
	protected override void AppendFromXML(XmlNode node)
	{
		base.AppendFromXML(node);
		EnemyTypeData.AppendAttributeFloat(node, "scale", ref this.m_scale);
		EnemyTypeData.AppendAttributeFloat(node, "run_speed", ref this.m_runSpeed);
		EnemyTypeData.AppendAttributeBool(node, "change_positions", ref this.m_changePositions);
		EnemyTypeData.AppendAttributeFloat(node, "change_positions_time", ref this.m_changePositionsTime);
		EnemyTypeData.AppendAttributeBool(node, "allow_covers", ref this.m_allowCovers);
		EnemyTypeData.AppendAttributeBool(node, "cover_when_wounded", ref this.m_coverWhenWounded);
		EnemyTypeData.AppendAttributeBool(node, "run_when_wounded", ref this.m_runWhenWounded);
		// Target distance goes through the local helper because its type and string mapping belong
		// to NavigationNode.
		EnemyTypeDataHuman.AppendAttributeDistance(node, "target_distance", ref this.m_targetDistance);
		EnemyTypeData.AppendAttributeBool(node, "shoot_during_pass", ref this.m_shootDuringPassPoints);
		EnemyTypeData.AppendAttributeFloat(node, "shot_damage", ref this.m_shotDamage);
		// "shots_count" and "clip_size" are rounded, so "20.4" gives 20.
		EnemyTypeData.AppendAttributeInt(node, "shots_count", ref this.m_shotsCount);
		EnemyTypeData.AppendAttributeInt(node, "clip_size", ref this.m_clipSize);
		EnemyTypeData.AppendAttributeFloat(node, "bullets_per_second", ref this.m_bulletsPerSecond);
		EnemyTypeData.AppendAttributeFloat(node, "grenade_probability", ref this.m_grenadeProbability);
		EnemyTypeData.AppendAttributeFloat(node, "grenade_damage", ref this.m_grenadeDamage);
		EnemyTypeData.AppendAttributeFloat(node, "rocket_fly_time", ref this.m_rocketFlyTime);
		EnemyTypeData.AppendAttributeFloat(node, "aim_duration", ref this.m_aimDuration);
		EnemyTypeData.AppendAttributeFloat(node, "check_duration", ref this.m_checkDuration);
		EnemyTypeData.AppendAttributeFloat(node, "reload_duration", ref this.m_reloadDuration);
		EnemyTypeData.AppendAttributeFloat(node, "cover_enter_duration", ref this.m_coverEnterDuration);
		EnemyTypeData.AppendAttributeFloat(node, "cover_reload_duration", ref this.m_coverReloadDuration);
		EnemyTypeData.AppendAttributeFloat(node, "cover_hide_duration", ref this.m_coverHideDuration);
		EnemyTypeData.AppendAttributeFloat(node, "cover_exit_duration", ref this.m_coverExitDuration);
		// The Vector2 is held in a field, so passing its x by ref writes straight into the stored
		// vector, and "min_shooting_delta_x" alone changes only x.
		EnemyTypeData.AppendAttributeFloat(node, "min_shooting_delta_x", ref this.m_shootingDeltaMin.x);
		EnemyTypeData.AppendAttributeFloat(node, "min_shooting_delta_y", ref this.m_shootingDeltaMin.y);
		EnemyTypeData.AppendAttributeFloat(node, "max_shooting_delta_x", ref this.m_shootingDeltaMax.x);
		EnemyTypeData.AppendAttributeFloat(node, "max_shooting_delta_y", ref this.m_shootingDeltaMax.y);
		EnemyTypeData.AppendAttributeFloat(node, "wound_recover_duration", ref this.m_woundRecoverDuration);
	}

	/// <summary>
	/// An absent attribute keeps the current value. Present text is mapped by
	/// NavigationNode.NodeDistanceTypeFromString, whose handling of unknown text is decided there.
	/// </summary>
	private static void AppendAttributeDistance(XmlNode node, string attrName, ref NavigationNode.NodeDistanceType param)
	{
		XmlAttribute xmlAttribute = node.Attributes[attrName];
		if (xmlAttribute != null)
		{
			param = NavigationNode.NodeDistanceTypeFromString(xmlAttribute.Value);
		}
	}
}
