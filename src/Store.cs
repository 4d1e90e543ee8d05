using System.Xml;

/// <summary>
/// The store's items, read from the store package's store_items node, and the badges of the four
/// store tabs (tab_badge_* attributes of that node, "" when missing).
/// </summary>
public class Store : ItemCollection<StoreItem>
{
	public object tabBadge_weapons = string.Empty;
	public object tabBadge_equip = string.Empty;
	public object tabBadge_packs = string.Empty;
	public object tabBadge_bank = string.Empty;

	public Store() { }

	public Store(XmlNode xml) : base(xml)
	{
		tabBadge_weapons = Item.XmlAttrStr(xml, "tab_badge_weapons") ?? string.Empty;
		tabBadge_equip = Item.XmlAttrStr(xml, "tab_badge_equip") ?? string.Empty;
		tabBadge_packs = Item.XmlAttrStr(xml, "tab_badge_packs") ?? string.Empty;
		tabBadge_bank = Item.XmlAttrStr(xml, "tab_badge_bank") ?? string.Empty;
	}
}
