using System.Xml;

/// <summary>
/// The owned weapons with their parts (weapons_items of the save, or the settings' initial values).
/// </summary>
public class WeaponsInstancesCollection : ItemCollection<WeaponInstanceItem>
{
	public WeaponsInstancesCollection(XmlNode xml) : base(xml) { }

	/// <summary>
	/// The new weapon has no parts; the caller marks the save dirty.
	/// </summary>
	public void AddWeapon(string id)
	{
		Items.Add(new WeaponInstanceItem(id));
	}

	/// <summary>
	/// Null when the weapon is not owned.
	/// </summary>
	public string[] getPartsIDsByWeaponID(string weaponId)
	{
		WeaponInstanceItem weapon = GetItemByID(weaponId);
		return weapon != null ? weapon.parts : null;
	}
}
