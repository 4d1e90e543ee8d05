using System.Xml;

/// <summary>
/// A weapon part of the settings: its type ("type", a WeaponsHelper part type name such as
/// "Scope") and its prefab ("asset", under Resources/WeaponPart/prefabs/).
/// </summary>
public class WeaponPartItem : Item
{
	WeaponsHelper.EPartType m_type = WeaponsHelper.EPartType.NONE;
	string m_assetName;

	public WeaponPartItem() { }

	public WeaponsHelper.EPartType type { get { return m_type; } }
	public string assetName { get { return m_assetName; } }

	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);
		m_type = WeaponsHelper.stringToPartType(XmlAttrStr(node, "type"));
		m_assetName = XmlAttrStr(node, "asset");
		return true;
	}
}
