using System.Xml;

/// <summary>
/// An item used from the mission HUD (medkit, airstrike): "asset" names its HUD button object;
/// quantity is how many the player has in the backpack (0 when it holds none).
/// </summary>
public class UseableItem : Item
{
	string m_assetName;

	public UseableItem() { }

	public string assetName { get { return m_assetName; } }

	public int quantity
	{
		get
		{
			InventoryItem owned = SaveManager.backpack.GetItemByID(ID);
			return owned != null ? owned.Quantity : 0;
		}
	}

	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);
		m_assetName = XmlAttrStr(node, "asset");
		return true;
	}
}
