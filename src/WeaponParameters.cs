using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// The tunable values of a weapon, set on its prefab. updateFromConfig lets the settings package
/// override them per weapon; duplicate gives the copy a weapon changes while it is used (ammo left).
/// </summary>
public class WeaponParameters : MonoBehaviour
{
	public enum WeaponType
	{
		Gun,
		Launcher,
		LTS,
		Shotgun,
		SniperRifle
	}

	public enum ECritType
	{
		ONE_SHOT,
		CRIT_TIME
	}

	/// <summary>
	/// How a launcher draws its aiming path: a ballistic curve, or a straight line.
	/// </summary>
	public enum LaunchPathType
	{
		SPLINE,
		STRAIGHT
	}

	public WeaponType m_weaponType = WeaponType.Gun;

	// damage and range
	public float m_damage1 = 10f;
	public float m_damage2 = 5f;
	public float m_effectiveRange1 = 50f;
	public float m_effectiveRange2 = 100f;
	public int m_shotCount = 1;
	public float m_shotDuration = 0.1f;
	public bool m_isFullAutomatic = true;
	public bool m_shootByReleaseFireButton;
	public bool m_ignoreCollisions;

	// ammo
	public int m_clipSize = 30;
	public int m_bulletsCount = 120;
	public int m_maxBulletsCount = 240;
	public int clipCountMax = 8;
	public bool m_hasInfiniteAmmo;
	public float m_reloadTime = 2f;
	public float m_refillOneAmmoTime = 1f;

	// crits
	public ECritType m_critType = ECritType.ONE_SHOT;
	public float m_critProbability;
	public float m_critDamageMultiplier = 2f;
	public float m_critTimeLength = 3f;

	// aiming
	public float m_fov = 60f;
	public float m_aimingFov = 30f;
	public bool m_hidePlayerInScope;
	public float m_wanderCoefMin = 0.01f;
	public float m_wanderCoefMax = 0.1f;
	public float m_aimingWanderCoefMin = 0.005f;
	public float m_aimingWanderCoefMax = 0.05f;
	public float m_wanderIncreasingStep = 0.01f;
	public float m_wanderDecreaseFullTime = 1f;
	public float m_wanderTimeBeforeReset = 0.5f;
	public HUD_Crosshair m_Crosshair;
	public HUD_Crosshair m_scopeCrosshair;

	// self-guided bullets
	public bool m_isSelfGuided;
	public bool m_isSeflGuidedTargetedToHead;
	public bool m_selfGuidedIgnoreCivilians;
	public float m_selfGuidedScreenRadius = 50f;
	public float m_selfGuidedRandom = 0.5f;

	// launcher
	public Projectile m_projectile;
	public Projectile m_lowendProjectile;
	public float m_projectileInitialSpeed = 20f;
	public Vector3 m_launchAngleDelta = Vector3.zero;
	public LaunchPathType m_launchPathType = LaunchPathType.SPLINE;
	public Material m_launchPathMaterial;
	public float m_launchPathStartWidth = 0.1f;
	public float m_launchPathEndWidth = 0.1f;
	public GameObject m_explosionSoundPrefab;

	// effects and sounds
	public GameObject m_trailObject;
	public AudioClip m_shootSound;
	public AudioClip m_reloadSound;
	public AudioClip m_scopeOnSound;
	public AudioClip m_scopeOffSound;

	private const string SETTINGS_XML_NAME = "modwarsniper_settings.xml";

	public bool HidePlayerInScope
	{
		get { return m_hidePlayerInScope; }
	}

	/// <summary>
	/// A copy of these values, added beside this component.
	/// </summary>
	public WeaponParameters duplicate()
	{
		WeaponParameters copy = gameObject.AddComponent<WeaponParameters>();
		foreach (FieldInfo field in typeof(WeaponParameters).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			field.SetValue(copy, field.GetValue(this));
		}
		return copy;
	}

	/// <summary>
	/// Sets the number, flag or enum field named name (with or without its "m_" prefix) from its
	/// text; returns false when no such field exists.
	/// </summary>
	public bool setParameter(string name, string value)
	{
		BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		FieldInfo field = typeof(WeaponParameters).GetField("m_" + name, flags) ?? typeof(WeaponParameters).GetField(name, flags);
		if (field == null)
			return false;
		if (field.FieldType == typeof(float))
			field.SetValue(this, float.Parse(value, CultureInfo.InvariantCulture));
		else if (field.FieldType == typeof(int))
			field.SetValue(this, int.Parse(value, CultureInfo.InvariantCulture));
		else if (field.FieldType == typeof(bool))
			field.SetValue(this, value == "1" || value.ToLower() == "true" || value.ToLower() == "yes");
		else if (field.FieldType.IsEnum)
			field.SetValue(this, Enum.Parse(field.FieldType, value, true));
		else
			return false;
		return true;
	}

	/// <summary>
	/// Applies the weapon's item of the settings package (weapons_items/item with this id): every
	/// attribute named like a number, flag or enum field of this class, without its "m_" prefix
	/// (damage1="12", clipSize="20", weaponType="Launcher"), replaces that field. Attributes that
	/// name no such field (id, asset, parts...) are left to the weapon list.
	/// </summary>
	public void updateFromConfig(string weaponItemID)
	{
		if (string.IsNullOrEmpty(weaponItemID))
			return;

		XmlDocument doc = DLC_Manager.instance.GetPackageXML(SETTINGS_XML_NAME);
		XmlNode node = doc.SelectSingleNode("modwarsniper_settings/weapons_items/item[@id='" + weaponItemID + "']");
		DLC_Manager.instance.UnloadXML(SETTINGS_XML_NAME);
		if (node == null)
		{
			Debug.Log("WeaponParameters::updateFromConfig weapon \"" + weaponItemID + "\" not found in the settings");
			return;
		}

		foreach (XmlAttribute attribute in node.Attributes)
		{
			setParameter(attribute.Name, attribute.Value);
		}
	}
}
