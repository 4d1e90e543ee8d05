using System;
using System.Xml;

/// <summary>
/// A weapon of the settings: its prefab ("asset", under Resources/Weapon/), HUD image, mission
/// recommendation tier and type, and the ids of the parts that fit it ("parts" list).
/// </summary>
public class CfgWeaponItem : Item
{
	string m_assetFilename;
	string m_hudImage;
	string m_recommendTier;
	string m_recommendType;
	string[] m_parts = new string[0];

	public CfgWeaponItem() { }

	public string assetFilename { get { return m_assetFilename; } }
	public string hud_image { get { return m_hudImage; } }
	public string recommend_tier { get { return m_recommendTier; } }
	public string recommend_type { get { return m_recommendType; } }
	public string[] parts { get { return m_parts; } }

	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);
		m_assetFilename = XmlAttrStr(node, "asset");
		m_hudImage = XmlAttrStr(node, "hud_image");
		m_recommendTier = XmlAttrStr(node, "recommend_tier");
		m_recommendType = XmlAttrStr(node, "recommend_type");
		m_parts = XmlAttrList(node, "parts");
		return true;
	}

	public bool hasPart(string id)
	{
		return Array.IndexOf(m_parts, id) >= 0;
	}
}
