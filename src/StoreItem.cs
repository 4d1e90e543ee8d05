using System.Xml;

/// <summary>
/// One entry of the store (or of the daily deal): prices, the lock level, what the Flash store
/// panel shows, and four stat lines from its "stat" children. Text attributes (name, badge_text,
/// stat names) are text ids, resolved when the item is read; a missing text reads as "".
/// </summary>
public class StoreItem : Item
{
	public const int STATS_COUNT = 4;

	public StoreItem() { }

	public int Quantity { get; private set; }
	public string Name { get; set; }
	public string Image { get; private set; }
	public int PriceSoft { get; private set; }
	public int PriceHard { get; private set; }
	public int PriceSoftOld { get; private set; }
	public int PriceHardOld { get; private set; }
	public int LevelLock { get; private set; }
	public int FilterNumber { get; private set; }
	public string PanelBack { get; private set; }
	public string PanelBadge { get; private set; }
	public string BadgeText { get; set; }
	public int StarCount { get; private set; }
	public string PressAction { get; private set; }
	public bool gameplay_available { get; private set; }
	public StoreItemStat[] Stats { get; private set; }

	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);

		// An item without a quantity sells one unit.
		Quantity = node.Attributes["quantity"] != null ? XmlAttrInt(node, "quantity") : 1;
		Name = Text(XmlAttrStr(node, "name"));
		Image = XmlAttrStr(node, "image") ?? string.Empty;
		PriceSoft = XmlAttrInt(node, "price_soft");
		PriceHard = XmlAttrInt(node, "price_hard");
		PriceSoftOld = XmlAttrInt(node, "price_soft_old");
		PriceHardOld = XmlAttrInt(node, "price_hard_old");
		LevelLock = XmlAttrInt(node, "level_lock");
		FilterNumber = XmlAttrInt(node, "filter");
		PanelBack = XmlAttrStr(node, "panel_back") ?? string.Empty;
		PanelBadge = XmlAttrStr(node, "panel_badge") ?? string.Empty;
		BadgeText = Text(XmlAttrStr(node, "badge_text"));
		StarCount = XmlAttrInt(node, "star_count");
		PressAction = XmlAttrStr(node, "press_action") ?? string.Empty;
		gameplay_available = XmlAttrStr(node, "gameplay_available") == "true";

		// The store panel always shows four stat lines; missing ones are blank.
		Stats = new StoreItemStat[STATS_COUNT];
		XmlNodeList statNodes = node.SelectNodes("stat");
		for (int i = 0; i < STATS_COUNT; i++)
		{
			XmlNode statNode = i < statNodes.Count ? statNodes[i] : null;
			Stats[i] = new StoreItemStat(
				statNode != null ? Text(XmlAttrStr(statNode, "name")) : string.Empty,
				statNode != null ? XmlAttrStr(statNode, "value") ?? string.Empty : string.Empty);
		}
		return true;
	}

	static string Text(string textId)
	{
		return textId != null ? TextManager.getString(textId) : string.Empty;
	}

	/// <summary>
	/// Counts the mission's fake currency too, as the gameplay purchase spends it first.
	/// </summary>
	public bool EnoughMoneyForBuy()
	{
		SaveManager save = SaveManager.instance;
		return save.softCurrency + save.fakeSoftCurrency >= PriceSoft
			&& save.hardCurrency + save.fakeHardCurrency >= PriceHard;
	}
}

/// <summary>
/// A stat line of a store panel: its label and its value.
/// </summary>
public class StoreItemStat
{
	public StoreItemStat(string name, string value)
	{
		Name = name;
		Value = value;
	}

	public string Name { get; private set; }
	public string Value { get; private set; }
}
