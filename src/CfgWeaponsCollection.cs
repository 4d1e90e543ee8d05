using System.Xml;

/// <summary>
/// The weapons of the settings (weapons_items node).
/// </summary>
public class CfgWeaponsCollection : ItemCollection<CfgWeaponItem>
{
	public CfgWeaponsCollection(XmlNode xml) : base(xml) { }
}
