/*
 * Base asset for an enemy type: tuning values plus a factory that builds a live enemy. Create
 * first lets an XML node, found by the asset's name, override fields. It then makes a GameObject,
 * has the subclass add its components, and initialises the model and then the behaviour.
 * Subclasses supply the model data, movement type, components, death event and any extra XML
 * attributes. The static helpers read single attributes and leave a field unchanged when its
 * attribute is absent.
 */
using System;
using System.Xml;
using UnityEngine;

public abstract class EnemyTypeData : ScriptableObject
{
	public enum ThreatStatusType
	{
		General,
		Sniper,
		Boss,
		Spy,
		Civilian,
		Kamikaze,
		Rocketeer
	}

	public enum eMoveType
	{
		OnFoot,
		OnWheel,
		Flying
	}

	public ThreatStatusType m_threatStatus;

	public float m_health;

	public BulletTrailsManager.ETrailType m_trailType;

	public EnemyTypeData.ThreatStatusType ThreatStatus
	{
		get
		{
			return this.m_threatStatus;
		}
	}

	public bool IsCivilian
	{
		get
		{
			return this.m_threatStatus == EnemyTypeData.ThreatStatusType.Civilian;
		}
	}

	public bool IsKamikaze
	{
		get
		{
			return this.m_threatStatus == EnemyTypeData.ThreatStatusType.Kamikaze;
		}
	}

	public float Health
	{
		get
		{
			return this.m_health;
		}
	}

	public BulletTrailsManager.ETrailType TrailType
	{
		get
		{
			return this.m_trailType;
		}
	}

	public EnemyTypeData()
	{
		this.m_threatStatus = EnemyTypeData.ThreatStatusType.General;
		this.m_trailType = BulletTrailsManager.ETrailType.TRAIL_ASSAULT;
	}

	public GameObject Create(EnemiesManager em)
	{
		// Overrides are written into this asset's own fields, so they also apply to later Create
		// calls on the same object.
		XmlNode dataXmlNode = em.GetDataXmlNode(base.name);
		if (dataXmlNode != null)
		{
			this.AppendFromXML(dataXmlNode);
		}
		// XML is applied before InitComponents so that values it reads, such as a human's scale,
		// already include the overrides.
		GameObject gameObject = new GameObject(base.name);
		this.InitComponents(gameObject, em);
		// InitComponents must have added components that can be found as EnemyModel and
		// EnemyBehaviour, because these calls use the GetComponent results without a null check.
		gameObject.GetComponent<EnemyModel>().Instantiate(this.m_threatStatus);
		gameObject.GetComponent<EnemyBehaviour>().Instantiate();
		return gameObject;
	}

	public abstract EnemyModelData Model();

	public abstract EnemyTypeData.eMoveType MoveType();

	protected abstract void InitComponents(GameObject enemy, EnemiesManager em);

	/// <summary>
	/// Civilians and bosses raise fixed events, and a boss also adds to the bosses_kills statistic.
	/// Every other status raises the subclass's DeathEvent.
	/// </summary>
	public void ProcessDeath()
	{
		switch (this.m_threatStatus)
		{
		case EnemyTypeData.ThreatStatusType.Civilian:
			GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.CivilianKilled);
			break;

		case EnemyTypeData.ThreatStatusType.Boss:
			GameStatistics.addValue("bosses_kills");
			GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.BossKilled);
			break;

		default:
			GameplayManager.m_Instance.ProcessGameEvent(this.DeathEvent());
			break;
		}
	}

	public abstract GameplayManager.GameEvent DeathEvent();

	protected virtual void AppendFromXML(XmlNode node)
	{
		EnemyTypeData.AppendAttributeFloat(node, "health", ref this.m_health);
		EnemyTypeData.AppendAttributeThreatStatus(node, "threat_status", ref this.m_threatStatus);
		EnemyTypeData.AppendAttributeTracerType(node, "tracer_type", ref this.m_trailType);
	}

	/// <summary>
	/// Matches exact, case-sensitive text. "General", any unknown text and null all give General,
	/// so "boss" in lower case gives General.
	/// </summary>
	public static EnemyTypeData.ThreatStatusType ThreatStatusFromString(string str)
	{
		EnemyTypeData.ThreatStatusType result = EnemyTypeData.ThreatStatusType.General;
		switch (str)
		{
		case "Sniper":
			result = EnemyTypeData.ThreatStatusType.Sniper;
			break;

		case "Boss":
			result = EnemyTypeData.ThreatStatusType.Boss;
			break;

		case "Spy":
			result = EnemyTypeData.ThreatStatusType.Spy;
			break;

		case "Civilian":
			result = EnemyTypeData.ThreatStatusType.Civilian;
			break;

		case "Kamikaze":
			result = EnemyTypeData.ThreatStatusType.Kamikaze;
			break;

		case "Rocketeer":
			result = EnemyTypeData.ThreatStatusType.Rocketeer;
			break;
		}
		return result;
	}

	/// <summary>
	/// An absent or empty attribute leaves param unchanged. Parsing uses the invariant culture, so
	/// "1.5" reads the same on every locale. Text that fails to parse is logged and param is kept.
	/// </summary>
	protected static void AppendAttributeFloat(XmlNode node, string attrName, ref float param)
	{
		try
		{
			XmlAttribute xmlAttribute = node.Attributes[attrName];
			if (xmlAttribute != null && xmlAttribute.Value.Length > 0)
			{
				param = float.Parse(xmlAttribute.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (FormatException exception)
		{
			Debug.LogError(exception);
		}
	}

	protected static void AppendAttributeInt(XmlNode node, string attrName, ref int param)
	{
		try
		{
			XmlAttribute xmlAttribute = node.Attributes[attrName];
			if (xmlAttribute != null && xmlAttribute.Value.Length > 0)
			{
				// The value is parsed as a float and then rounded, so "2.6" gives 3.
				param = Mathf.RoundToInt(float.Parse(xmlAttribute.Value, System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		catch (FormatException exception)
		{
			Debug.LogError(exception);
		}
	}

	protected static void AppendAttributeBool(XmlNode node, string attrName, ref bool param)
	{
		XmlAttribute xmlAttribute = node.Attributes[attrName];
		if (xmlAttribute != null)
		{
			// The value is lowercased first, so "YES" counts. Only "1" and "yes" give true; any
			// other value that is present, such as "true" or "0", sets false.
			switch (xmlAttribute.Value.ToLower())
			{
			case "1":
			case "yes":
				param = true;
				break;

			default:
				param = false;
				break;
			}
		}
	}

	protected static void AppendAttributeThreatStatus(XmlNode node, string attrName, ref EnemyTypeData.ThreatStatusType param)
	{
		XmlAttribute xmlAttribute = node.Attributes[attrName];
		if (xmlAttribute != null)
		{
			// A value that is present but not recognised resets the status to General instead of
			// keeping the old one.
			param = EnemyTypeData.ThreatStatusFromString(xmlAttribute.Value);
		}
	}

	private static void AppendAttributeTracerType(XmlNode node, string attrName, ref BulletTrailsManager.ETrailType param)
	{
		XmlAttribute xmlAttribute = node.Attributes[attrName];
		if (xmlAttribute != null)
		{
			param = BulletTrailsManager.TrailTypeFromString(xmlAttribute.Value);
		}
	}
}
