using System.Xml;

/// <summary>
/// An item used from the mission HUD (medkit, airstrike): "asset" names its HUD button object;
/// with a "quantity" above 0, buying it during a mission uses it at once (0: only bought).
/// </summary>
public class UseableItem : Item
{
	string m_assetName;
	int m_quantity;

	public UseableItem() { }

	public string assetName { get { return m_assetName; } }
	public int quantity { get { return m_quantity; } }

	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);
		m_assetName = XmlAttrStr(node, "asset");
		m_quantity = XmlAttrInt(node, "quantity");
		return true;
	}
}
