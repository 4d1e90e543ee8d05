using System.Xml;

/// <summary>
/// The weapon parts of the settings (weapons_parts_items node).
/// </summary>
public class CfgWeaponsPartsCollection : ItemCollection<WeaponPartItem>
{
	public CfgWeaponsPartsCollection(XmlNode xml) : base(xml) { }

	/// <summary>
	/// Null when no part has this id.
	/// </summary>
	public string GetAssetNameByID(string partId)
	{
		WeaponPartItem part = GetItemByID(partId);
		return part != null ? part.assetName : null;
	}
}
