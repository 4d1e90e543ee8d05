using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An owned weapon and the ids of the parts bought for it ("parts" list attribute, in the save and
/// in the settings' initial values).
/// </summary>
public class WeaponInstanceItem : Item
{
	List<string> m_parts = new List<string>();

	public WeaponInstanceItem() { }

	public WeaponInstanceItem(string id) : base(id) { }

	public string[] parts { get { return m_parts.ToArray(); } }

	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);
		m_parts = new List<string>(XmlAttrList(node, "parts"));
		return true;
	}

	public override void ToNode(XmlNode node)
	{
		base.ToNode(node);
		AddAtrribute(node, "parts", string.Join(",", m_parts.ToArray()));
	}

	public bool hasPart(string partId)
	{
		return m_parts.Contains(partId);
	}

	/// <summary>
	/// A weapon holds one part of a type (one dummy each): a part takes the place of the part of its type.
	/// </summary>
	public void addPart(string part_id)
	{
		WeaponPartItem part = Config.weaponsPartsCollection.GetItemByID(part_id);
		foreach (string oldPartId in m_parts)
		{
			WeaponPartItem oldPart = Config.weaponsPartsCollection.GetItemByID(oldPartId);
			if (part != null && oldPart != null && oldPart.type == part.type)
			{
				replacePart(oldPartId, part_id);
				return;
			}
		}
		m_parts.Add(part_id);
		SaveManager.instance.SetDirty();
	}

	/// <summary>
	/// Nothing changes when the weapon does not have the old part.
	/// </summary>
	public void replacePart(string oldPartId, string partId)
	{
		int index = m_parts.IndexOf(oldPartId);
		if (index < 0)
			return;
		m_parts[index] = partId;
		SaveManager.instance.SetDirty();
	}
}
